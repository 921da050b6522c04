/*
 * Declares a serializable base for actions that run through a parameterless Execute.
 */
using System;

namespace GWA
{
    [Serializable]
    public abstract class ActionBase
    {
        public abstract void Execute();
    }
}
