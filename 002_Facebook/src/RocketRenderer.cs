/*
 * Animates a rocket special jewel. While it appears, an inner particle circles it; while idle, it
 * wobbles gently. It flies to a target on a curved path with a swapped material and sorting order,
 * then explodes, fading particle tint and emission before restoring both. Awake caches each
 * particle system's renderer, tint color and emission rate, so the fade can start from those
 * values and return to them. m_needRotation is shared by the idle wobble and the flight:
 * FlyToTarget clears it to end the wobble loop and sets it again on landing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RocketRenderer : SpecJewelRenderer
{
    [SerializeField] private Material m_materialMask;
    [SerializeField] private Material m_materialNonmask;

    [SerializeField] private Transform m_paticpeInner;
    [SerializeField] private Transform m_tailParticle;
    [SerializeField] private Transform m_explParticle;
    [SerializeField] private TrailRenderer m_trail;

    /// <summary>
    /// Keeps the idle wobble loop running; it is cleared for the length of a flight.
    /// </summary>
    private bool m_needRotation = true;

    [SerializeField] private List<ParticleSystem> m_particles = new List<ParticleSystem>();
    /// <summary>
    /// These lists run parallel to m_particles by index: the renderer, the original tint, the
    /// emission module and the original max emission rate.
    /// </summary>
    private List<Renderer> m_renderer = new List<Renderer>();
    private List<Color> m_colors = new List<Color>();
    private List<ParticleSystem.EmissionModule> m_ems = new List<ParticleSystem.EmissionModule>();
    private List<float> m_emsMaxCount = new List<float>();

    protected override void Awake()
    {
        base.Awake();
        // The caches are rebuilt only when the renderer count differs from the particle count.
        if (m_renderer.Count != m_particles.Count)
        {
            m_renderer.Clear();
            m_colors.Clear();
            m_ems.Clear();
            foreach (var p in m_particles)
            {
                m_renderer.Add(p.GetComponent<Renderer>());
            }
            // Reading renderer.material gives each renderer its own material instance, so the
            // later tint changes affect only this rocket's particles.
            m_colors = m_renderer.Select(particle => particle.material.GetColor("_TintColor")).ToList();
            m_ems = m_particles.Select(particle => particle.emission).ToList();
            foreach (var em in m_ems)
            {
                m_emsMaxCount.Add(em.rate.constantMax);
            }
        }
    }

    public override IEnumerator PlayAppearBooster()
    {
        // The circling coroutine loops with no end condition and runs alongside the base appear
        // animation; the idle wobble starts only after that animation finishes.
        StartCoroutine(StartCircleRotationInnerParticle());
        yield return base.PlayAppearBooster();
        StartCoroutine(StartRotation());
    }

    public override IEnumerator PlayDestroyAnim(float t = 0.5f)
    {
        // Replaces the base destroy animation with a fixed 0.6s wait, after which the explosion
        // particle is hidden.
        yield return new WaitForSeconds(0.6f);
        m_explParticle.gameObject.SetActive(false);
    }

    public IEnumerator FlyToTarget(Vector3 startPos, Vector3 endPos, int flySortOrder = 10, int startSortingOrder = 4)
    {
        // Clearing the flag ends StartRotation's loop, which then snaps the rotation back to its
        // stored angles.
        m_needRotation = false;

        // Uses the non-mask material and a higher sorting order while flying; the mask material
        // and the start order come back on landing.
        ApplyMaterial(m_materialNonmask, flySortOrder);

        float timeToMove = 0.2f;
        float timer = 0f;
        Transform r = Transform;
        Vector3 size = r.localScale;
        // Sideways bulge for the arc, 170 units long; see Offset.
        var offset = Offset(startPos, endPos);
        Vector3 vecorToTarget = endPos - r.position;
        // Points the tail along the flight using the atan2 angle of the target direction minus 90
        // degrees; for example, a target straight above gives 90, which becomes 0.
        float angle = Mathf.Atan2(vecorToTarget.y, vecorToTarget.x) * Mathf.Rad2Deg;
        var q = Quaternion.AngleAxis(angle, Vector3.forward);
        q.eulerAngles -= Vector3.forward * 90;
        m_tailParticle.rotation = q;
        m_tailParticle.gameObject.SetActive(true);
        // Wind-up over 0.2s: sin(pi*(1+perc)) goes from 0 down to -1 at the midpoint and back to
        // 0, so the scale dips to 0.6 of its start and returns.
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = timer / timeToMove;
            r.localScale = size * (1f + 0.4f * Mathf.Sin(Mathf.PI * (1f + perc)));
        }
        m_paticpeInner.gameObject.SetActive(false);

        timeToMove = 0.4f;
        timer = 0f;

        StartCoroutine(StartCircleRotation(timeToMove));

        // Flight over 0.4s. Vector3.Slerp treats the positions as vectors from the origin, and
        // sin(pi*perc) adds the full offset at the midpoint and none at the ends. The scale peaks
        // at 1.7 times the start there.
        while (timer < timeToMove)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = timer / timeToMove;
            float s = Mathf.Sin(Mathf.PI * perc);
            r.position = Vector3.Slerp(startPos, endPos, perc);
            r.position += offset * s;
            r.localScale = size * (1f + 0.7f * s);
        }
        // Snaps to the exact end point and size, because the last frame's perc can run slightly
        // past 1.
        yield return null;
        r.position = endPos;
        r.localScale = size;
        ApplyMaterial(m_materialMask, startSortingOrder);
        m_needRotation = true;
        m_paticpeInner.gameObject.SetActive(true);
        // Brings the inner particle back at the rocket's landing position before the explosion
        // plays.
        m_paticpeInner.transform.position = Transform.position;
        yield return StartCoroutine(Explosion());
    }

    IEnumerator Explosion()
    {
        // Shortens the trail to 0.1s for the explosion; the saved length is put back afterwards.
        var trailLifeTime = m_trail.time;
        m_trail.time = 0.1f;
        Animation.clip = DestroyAnim;
        Animation.Play();

        float timer = 0.3f;
        float m_timeToFade = 0.3f;
        m_explParticle.gameObject.SetActive(true);
        // Over 0.3s, each particle's alpha shrinks from its cached value by timer/0.3, clamped to
        // 0..1 and never above the original. Emission is cut to the module's max rate times the
        // same fraction divided by 4.
        while (timer > 0f)
        {
            yield return null;
            timer -= Time.deltaTime;
            for (int i = 0; i < m_particles.Count; i++)
            {
                var particle = m_particles[i];
                var renderer = m_renderer[i];
                var color = m_colors[i];
                color.a = (Mathf.Min(Mathf.Clamp01(m_colors[i].a * timer / m_timeToFade), m_colors[i].a));
                var em = particle.emission;
                em.rate = new ParticleSystem.MinMaxCurve(m_ems[i].rate.constantMax * timer / m_timeToFade / 4);

                renderer.material.SetColor("_TintColor", color);
            }

        }
        // When the fade ends, the tail hides, the trail length returns, and every particle gets
        // back its cached tint and the emission rate saved in Awake.
        m_tailParticle.gameObject.SetActive(false);
        m_trail.time = trailLifeTime;
        for (int i = 0; i < m_particles.Count; i++)
        {
            var particle = m_particles[i];
            var renderer = m_renderer[i];
            renderer.material.SetColor("_TintColor", m_colors[i]);
            var em = particle.emission;
            em.rate = new ParticleSystem.MinMaxCurve(m_emsMaxCount[i]);
        }
    }

    private IEnumerator StartCircleRotation(float timeToMove)
    {
        // Spins around the negative z axis at 60 degrees per second for the given time; the 0.4s
        // flight turns it about 24 degrees.
        float time = 0f;
        while (time < timeToMove)
        {
            yield return null;
            time += Time.deltaTime;
            Transform.rotation = Quaternion.Euler(Transform.rotation.eulerAngles + Vector3.back * 60 * Time.deltaTime);
        }
    }

    private IEnumerator StartCircleRotationInnerParticle(float radius = 20)
    {
        // Circles the inner particle at radius 20 around a point 10 units below the rocket, at 6
        // radians per second (about one turn every 1.05s); the loop never exits on its own.
        float angle = 0;
        while (true) {
            yield return null;
            angle += 6 * Time.deltaTime;
            var pos = Transform.position;
            pos.x += radius * Mathf.Cos(angle);
            pos.y += radius * Mathf.Sin(angle) - 10f;
            m_paticpeInner.position = pos;
        }
    }

    Vector3 Offset(Vector3 start, Vector3 end)
    {
        // Unit direction of travel; halving before normalizing does not change it.
        Vector3 ortoVector = ((end - start) / 2).normalized;
        int radius = 170;
        // Casting x to int leaves it nonzero only for exactly horizontal travel. Horizontal
        // flights therefore bulge 170 units along y, and every other direction, or no movement at
        // all, bulges 170 units along +x.
        return ((int)ortoVector.x != 0 ? new Vector3(ortoVector.y / ortoVector.x, 1f).normalized : new Vector3(1, 0)) * (float)radius;
    }

    private IEnumerator StartRotation()
    {
        // Swings z by up to 2 degrees around the starting angles, three sine cycles per 3-second
        // period, until m_needRotation is cleared; then it restores the starting rotation.
        var angles = Transform.rotation.eulerAngles;
        float timer = 3;
        float time = 0;
        while (m_needRotation)
        {
            yield return null;
            time += Time.deltaTime;
            if(timer < time)
            {
                time = 0;
            }
            float perc = time / timer;
            Transform.rotation = Quaternion.Euler(angles + Vector3.back * 2 * Mathf.Sin(2 * Mathf.PI * 3 * perc));
        }
        Transform.rotation = Quaternion.Euler(angles);
    }

    /// <summary>
    /// Shadow and trail go one sorting step below the sprite so they draw beneath it; for example,
    /// order 10 puts them at 9.
    /// </summary>
    private void ApplyMaterial(Material material, int order = 4)
    {
        Sprite.material = material;
        Shadow.material = material;
        Sprite.sortingOrder = order;
        Shadow.sortingOrder = order - 1;
        m_trail.sortingOrder = order - 1;
    }
}
