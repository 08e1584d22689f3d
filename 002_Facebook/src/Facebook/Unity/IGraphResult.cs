namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Response to all graph calls. If the call request a textured back it will be available
    /// during the delegate callack. It will be destoryed when.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the results from graph result.
        /// </summary>
        IList<object> ResultList
        {
            get;
        }

        /// <summary>
        /// Gets the texture from graph result.
        /// </summary>
        Texture2D Texture
        {
            // Per the summary, Texture is available during the callback; keep a copy if it is
            // needed later.
            get;
        }
    }
}
