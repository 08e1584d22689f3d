namespace Facebook.Unity
{
    using System;

    /// <summary>
    /// This delegate is passed to all Facebook SDK calls and handles returning
    /// the response to the calling code.
    /// </summary>
    /// <param name="result">
    /// Result will be IResult if the call completes succesfully.<br/>
    /// Check result.Error == null to make sure there are no errors.<br/>
    /// Results will never be null
    /// </param>
    /// <typeparam name="T">Type of the result object.</typeparam>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
