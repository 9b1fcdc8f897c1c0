using System;

namespace FenleRex.Context
{
    /// <summary>
    /// Summary description for SubmitOperation.
    /// </summary>
    public sealed class SubmitOperation
    {
        // Properties
        public Exception Error { get; internal set; }

        /// <summary>
        /// HasError is set on its own and is not worked out from Error, so the two must be set
        /// together.
        /// </summary>
        public bool HasError { get; internal set; }
    }
}
