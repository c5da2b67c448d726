// Stand-in for ALINE's CommandBuilder: here only its color scope, which Draw.WithColor returns.
using System;

namespace Drawing
{
    /// <summary>
    /// Holder of the scope types of the drawing commands.
    /// </summary>
    public struct CommandBuilder
    {
        /// <summary>
        /// A color scope; disposing it ends the scope.
        /// </summary>
        public struct ScopeColor : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
