/*
 * Sequential layout with Pack=1 places the thirteen fields in declared order with no padding, 44
 * bytes in all, matching the canonical RIFF/WAVE header so that Marshal can map it directly onto
 * those bytes.
 */
using System.Runtime.InteropServices;

namespace BelnoRo.Core.Data
{
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct WAVHeader
    {
        public uint ChunkId; //RIFF
        public uint ChunkSize;
        public uint Format; //WAVE
        public uint SubChunk1ID;
        public uint Subchunk1Size;
        public ushort AudioFormat;
        public ushort NumChannels;
        public uint SampleRate;
        public uint ByteRate;
        public ushort BlockAlign;
        public ushort BitsPerSample;
        public uint Subchunk2ID; //data
        public uint Subchunk2Size;
    }
}
