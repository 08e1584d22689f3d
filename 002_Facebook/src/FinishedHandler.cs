/// <summary>
/// Completion callback whose flag tells whether the finish was manual.
/// </summary>
public delegate void FinishedHandler(bool manual);
