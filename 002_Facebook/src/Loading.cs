/// <summary>
/// The full-screen loading view. Show puts it up; Stop holds it there while start-up work runs and
/// Resume releases that hold. Released, it hides as soon as the game has entered a mode (its state
/// is neither None nor Loading), and IsLoading turns false.
/// </summary>
public class Loading : Interface.Part
{
    private bool m_stopped;

    public bool IsLoading { get; private set; }

    public override void Show()
    {
        IsLoading = true;
        m_stopped = false;
        base.Show();
    }

    public void Stop()
    {
        m_stopped = true;
    }

    public void Resume()
    {
        m_stopped = false;
    }

    private void Update()
    {
        if (IsLoading && !m_stopped && !IsShowProcess)
        {
            GameState state = GameManager.Inst.State;
            if (state != GameState.None && state != GameState.Loading)
            {
                IsLoading = false;
                Hide();
            }
        }
    }
}
