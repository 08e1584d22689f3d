namespace Facebook.Unity
{
    /// <summary>
    /// Initialize delegate.
    /// </summary>
    public delegate void InitDelegate();
}
