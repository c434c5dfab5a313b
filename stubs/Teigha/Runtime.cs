// A stand-in for Teigha.Runtime: the Teigha library cannot be had, so this holds only what the callers use.
using System;

namespace Teigha.Runtime
{
    /// <summary>The library's runtime services; the stand-in needs none, so this only marks their lifetime.</summary>
    public class Services : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>The run-time class of an object, named as the DWG class is (AcDbLine, AcDbArc, ...).</summary>
    public class RXClass
    {
        public RXClass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
