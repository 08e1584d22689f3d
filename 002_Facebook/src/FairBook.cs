/*
 * Drives the fair event panel. Show finds the single available fair level, fills the level map
 * from the fair recipe's level ids, shows three booster icons that all carry the same fair bonus
 * count, and switches between the real-gift and no-gift blocks. Once the show animation finishes,
 * ShowFinish enables and scales a particle system and starts a drifting loop for each cloud,
 * saving the clouds' start positions. Hide stops those loops and puts the clouds back. Update
 * reformats the fair timer text every frame, and StartLevel launches the stored level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameData.Progress;
using UserData;
using UserData.Settings;
using UserData.Progress;

public class FairBook : Interface.Part
{
	[SerializeField] private Text m_timeCounter;
	[SerializeField] private List<Image> m_boosterImageOne = new List<Image>();
	[SerializeField] private List<Text> m_boosterTextOne = new List<Text>();
	[SerializeField] private List<Image> m_boosterImageTwo = new List<Image>();
	[SerializeField] private List<Text> m_boosterTextTwo = new List<Text>();
	[SerializeField] private List<Image> m_boosterImageThree = new List<Image>();
	[SerializeField] private List<Text> m_boosterTextThree = new List<Text>();
	[SerializeField] private List<LevelMapItem> m_levels = new List<LevelMapItem>();
    [SerializeField] private GameObject m_hasRealGift;
	[SerializeField] private GameObject m_hasNoRealGift;
	[SerializeField] private List<FairBookStarItem> m_stars = new List<FairBookStarItem>();
    [SerializeField] private List<Text> m_transit = new List<Text>();
	[SerializeField] private GameObject m_aboutPrizePopup;
	[SerializeField] private Color m_goodTransitTextColor;
	[SerializeField] private Color m_goodColorTransitOutlineColor;
	[SerializeField] private Color m_badTransitTextColor;
	[SerializeField] private Color m_badColorTransitOutlineColor;
	[SerializeField] private bool m_haveRealGiftInFair = true;
	[SerializeField] private List<RectTransform> m_clouds = new List<RectTransform>();
	[SerializeField] private ParticleSystem m_particle;

	private Level m_level;

    /// <summary>
    /// Built in Awake in the same order as m_transit, so the two lists share indexes.
    /// </summary>
    private List<Outline> m_transitOutline = new List<Outline>();
    /// <summary>
    /// Both lists follow m_clouds by index, and Hide relies on that to put each cloud back.
    /// </summary>
    private List<Coroutine> m_animations = new List<Coroutine>();
	private List<Vector3> m_startCloudPos = new List<Vector3>();

	protected override void Awake()
	{
        m_transitOutline.Clear();
		foreach (var v in m_transit) {
			m_transitOutline.Add(v.GetComponent<Outline>());
		}

		base.Awake();

		// All booster widgets start hidden; DisplayBonus turns them on during Show.
		m_boosterImageOne.ForEach((c) => c.gameObject.SetActive(false));
		m_boosterImageTwo.ForEach((c) => c.gameObject.SetActive(false));
		m_boosterImageThree.ForEach((c) => c.gameObject.SetActive(false));
		m_boosterTextOne.ForEach((c) => c.gameObject.SetActive(false));
		m_boosterTextTwo.ForEach((c) => c.gameObject.SetActive(false));
		m_boosterTextThree.ForEach((c) => c.gameObject.SetActive(false));
	}

	public override void Show() {
		m_aboutPrizePopup.SetActive(false);
		// Single throws unless exactly one fair level is available.
		m_level = ProfileWrapper.Inst.Levels.FairLevels.All.Single((v) => v.Status == LevelStatus.Available);

        base.Show();

        // ShowFinish removes itself from the event, so it runs once per Show.
        OnShowFinish += ShowFinish;

		int stars = 0;
		// The post-increment gives the stars 0, 1, 2 and so on, and each star waits that many
		// frames before it starts, which staggers their shine.
		m_stars.ForEach((s) => s.StartShine(stars++));

		var recipe = ProfileWrapper.Inst.Recipes.FairRecipe.Config;
		var levels = new List<FairLevelConfig>();
        for (int i = 0; i < recipe.Levels.Count; i++) {
            // Recipe levels beyond the number of map items are skipped, so DispalySeason never
            // indexes past m_levels.
            if (i < m_levels.Count) {
                int levelId = recipe.Levels[i];
                levels.Add(BalanceWrapper.Inst.GetConfig<FairLevelConfig>(levelId));
            }
		}

        DispalySeason(levels);

        DisplayBonus(m_boosterImageOne, m_boosterTextOne, SingleBehaviour<Interface>.Inst.Icons.GetSprite(BonusType.HummerBonus), ProfileWrapper.Inst.FairData.BonusCount.ToString());
        DisplayBonus(m_boosterImageTwo, m_boosterTextTwo, SingleBehaviour<Interface>.Inst.Icons.GetSprite(BonusType.ReplaceBonus), ProfileWrapper.Inst.FairData.BonusCount.ToString());
        DisplayBonus(m_boosterImageThree, m_boosterTextThree, SingleBehaviour<Interface>.Inst.Icons.GetSprite(BonusType.DestroyRandomJewels), ProfileWrapper.Inst.FairData.BonusCount.ToString());

		// Whether a real gift exists comes from the profile's gift string, replacing the
		// serialized default.
		m_haveRealGiftInFair = !string.IsNullOrEmpty(ProfileWrapper.Inst.FairData.RealGift);
		m_hasRealGift.SetActive(m_haveRealGiftInFair);
		m_hasNoRealGift.SetActive(!m_haveRealGiftInFair);
	}

	private void ShowFinish() {

		m_particle.gameObject.SetActive(true);
		// Scale is the parent's width divided by the emitter box width; for example, a parent 800
		// wide with a box 400 wide gives a scale of 2.
		m_particle.transform.localScale = Vector3.one * m_particle.transform.parent.GetComponent<RectTransform>().rect.width / m_particle.shape.box.x;

        OnShowFinish -= ShowFinish;
		m_startCloudPos.Clear();
		foreach (var cl in m_clouds) {
			m_startCloudPos.Add(cl.position);
		}
		for (int i = 0; i < m_clouds.Count; i++) {
			var cl = m_clouds[i];
			Vector3 corPos = cl.position;
			corPos.y += cl.rect.height * 0.015f;
			// The drift goes up by 1.5% of the cloud's height and outwards by 1% of its width,
			// away from the parent's centre; a cloud at local x 0 drifts left.
			corPos.x += cl.rect.width * 0.01f * (cl.localPosition.x > 0 ? 1 : -1);
            m_animations.Add(StartCoroutine(CloudsAnimation(cl, m_startCloudPos[i], corPos)));
        }
    }

    public override void Hide() {
		m_particle.gameObject.SetActive(false);
		// The loop is bounded by the running animations, so if Hide comes before ShowFinish, no
		// cloud is moved.
		for (int i = 0; i < m_animations.Count; ++i) {
			StopCoroutine(m_animations[i]);
			m_clouds[i].position = m_startCloudPos[i];
		}
		m_animations.Clear();
		m_stars.ForEach((s) => s.StopAllCoroutines());
		
        base.Hide();
    }

	public void StartLevel() {
		ProfileWrapper.Inst.Levels.FairLevels.PlayedFromBook = true;
		ProfileWrapper.Inst.Levels.PlayedFromBook = false;

        // The level is started for the first friend in the profile; First throws if the friend
        // list is empty.
        SingleBehaviour<GameManager>.Inst.StartChuzzles(m_level, ProfileWrapper.Inst.Friends.All.First(), "fair");

        Hide();
	}

	public void ShowHideAboutPrize() {
		m_aboutPrizePopup.SetActive(!m_aboutPrizePopup.activeInHierarchy);
	}

	private void DispalySeason(List<FairLevelConfig> levels) {
		for (int i = 0; i < levels.Count; ++i) {
			FairLevelConfig recipe = levels[i];
			m_levels[i].Show(recipe, null);
			// Transit label i-1 sits between levels i-1 and i and takes its colours from level i.
			// For example, if the third level is available or cleared, the second label gets the
			// good colours.
			if (i > 0) {
				bool isGoodAlpha = ProfileWrapper.Inst.Levels[recipe].Status == LevelStatus.Available ||
									ProfileWrapper.Inst.Levels[recipe].Status == LevelStatus.Cleard;
				m_transit[i - 1].color = isGoodAlpha ? m_goodTransitTextColor : m_badTransitTextColor;
				m_transitOutline[i - 1].effectColor = isGoodAlpha ? m_goodColorTransitOutlineColor : m_badColorTransitOutlineColor;
			}
		}
	}

	private void DisplayBonus(List<Image> images, List<Text> texts, Sprite image, string count) {

		images.ForEach((c) => { c.sprite = image; });
		images.ForEach((c) => c.gameObject.SetActive(true));
		texts.ForEach((c) => { c.text = count; });
		texts.ForEach((c) => c.gameObject.SetActive(true));
	}

	private void Update() {
		var text = ProfileWrapper.Inst.FairData.TimerString;

		if (m_timeCounter.text != text) {
			// A non-empty timer string of one or two characters is treated as a day count and gets
			// a localized unit: under 5 uses "day_3", otherwise "day_5". For example, "3" becomes
			// 3 plus the day_3 text, and "12" uses day_5. int.Parse throws on non-digit text.
			if (text.Length < 3 && text != string.Empty) {
				var value = int.Parse(text);

				if (value < 5) {
					text = value.ToString() + " " + LocalizationManager.Instance.GetString("day_3");
				} else {
					text = value.ToString() + " " + LocalizationManager.Instance.GetString("day_5");
				}
			}
		}

		m_timeCounter.text = text;
	}
    
	private IEnumerator CloudsAnimation(Transform cloud, Vector3 startPos, Vector3 endPos) {
		// A random start delay of 0 to 0.7 s keeps the clouds from moving in step.
		yield return new WaitForSeconds(Random.Range(0f, 0.7f));
		while (true) {
			// Each cycle lasts between 2.7 and 3.5 seconds.
			float timer = 3f + Random.Range(-0.3f, 0.5f);

			float time = 0;

			while (timer > time) {
				yield return null;

				time += Time.deltaTime;
				float perc = time / timer;
				// One full sine period per cycle: at a quarter of the cycle the cloud is at
				// endPos, at half it is back at the start, and at three quarters it is the same
				// offset on the opposite side. The loop runs until Hide stops it.
				cloud.position = startPos + ((endPos - startPos) * Mathf.Sin(2 * Mathf.PI * perc));
			}
		}
	}
}
