namespace Facebook.Unity
{
    /// <summary>
    /// Contains info the sdk needs internally about the results.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets a value indicating the callback identifier that was used to request the result. This
        /// will be the same as the one returned by <see cref="IFacebook.LogInWithReadPermissions(System.Collections.Generic.IEnumerable{string}, FacebookDelegate{ILoginResult})"/>.
        /// </summary>
        /// <value>The callback identifier.</value>
        string CallbackId
        {
            // Ties a result to the request that started it; internal, so game code sees only
            // IResult.
            get;
        }
    }
}
