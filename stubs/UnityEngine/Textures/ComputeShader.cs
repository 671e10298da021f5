// Stand-in for Unity's ComputeShader and ComputeBuffer (engine not on these machines): compute
// shaders are unsupported here (SystemInfo.supportsComputeShaders is false), so every call throws.
using System;

namespace UnityEngine
{
    public class ComputeShader : Object
    {
        internal const string Unsupported = "Compute shaders are not supported by the engine stand-in";

        public int FindKernel(string name) { throw new NotSupportedException(Unsupported); }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { throw new NotSupportedException(Unsupported); }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { throw new NotSupportedException(Unsupported); }
    }

    public class ComputeBuffer : IDisposable
    {
        public ComputeBuffer(int count, int stride) { throw new NotSupportedException(ComputeShader.Unsupported); }

        public void SetData(Array data) { throw new NotSupportedException(ComputeShader.Unsupported); }

        public void GetData(Array data) { throw new NotSupportedException(ComputeShader.Unsupported); }

        public void Dispose() { throw new NotSupportedException(ComputeShader.Unsupported); }
    }
}
