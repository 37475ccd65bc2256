/*
 * Writes a 16-bit PCM WAV file: the constructor creates the file and writes a header through
 * UseSettings, AddSample appends values to the shared writer, and Close patches the header's size
 * fields. The header's size fields hold a provisional value until Close runs, so calls must come
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BelnoRo.Core.Data
{
    public class WAVGenrator
    {
        private BinaryWriter _writer;
        private uint NUMBER_OF_SAMPLES = 2500000000u;

        public WAVGenrator(string path, int channels, int sampleRate)
        {
            this.FilePath = path;
            this.Channels = channels;
            this.SampleRate = sampleRate;
            _writer = new BinaryWriter(File.Open(path, FileMode.Create));
            UseSettings((uint)channels, sampleRate);
        }
        ~WAVGenrator()
        {
        }
        public string FilePath { get; }
        public int SampleRate { get; }
        public int Channels { get; }

        public long SamplesAdded { get; set; }
        private void UseSettings(uint channels, int sampleRate)
        {
            WAVHeader myHeader = new WAVHeader();

            myHeader.ChunkId = 0x46464952u; // "RIFF"
            myHeader.Format = 0x45564157u; // "WAVE"
            myHeader.SubChunk1ID = 0x20746D66u; // "fmt "
            myHeader.Subchunk1Size = 16;
            myHeader.AudioFormat = 1;
            myHeader.NumChannels = (ushort)channels;
            myHeader.SampleRate = (uint)sampleRate;
            myHeader.BitsPerSample = 16;
            // With 44100 Hz, 2 channels and 16 bits, ByteRate is 44100*2*16/8 = 176400 and
            // BlockAlign is 4.
            myHeader.ByteRate = (uint)((sampleRate * channels * myHeader.BitsPerSample) / 8);
            myHeader.BlockAlign = (ushort)((channels * myHeader.BitsPerSample) / 8);
            myHeader.Subchunk2ID = 0x61746164u; // "data"
            // The data size comes from NUMBER_OF_SAMPLES when the header is written, and Close
            // replaces it with the size of the samples added.
            myHeader.Subchunk2Size = NUMBER_OF_SAMPLES * channels * myHeader.BitsPerSample / 8;
            // Counts everything after the RIFF size field: the "WAVE" tag, then the fmt and data
            // chunks, each with its 8-byte header.
            myHeader.ChunkSize = (uint)(4 + (8 + myHeader.Subchunk1Size) + (8 + myHeader.Subchunk2Size));
            
            _writer.Write(StructureToByteArray(myHeader));
        }
        public void Close()
        {
            // Clearing the writer afterwards makes later calls skip patching and closing.
            if (_writer != null)
            {
                // Two bytes per 16-bit value; 1000 samples in 2 channels give 4000 bytes, so
                // offset 4 gets 4036 and offset 40 gets 4000.
                uint dataSize = (uint)(SamplesAdded * Channels * 2);
                _writer.Seek(4, SeekOrigin.Begin);
                _writer.Write(36u + dataSize);
                _writer.Seek(40, SeekOrigin.Begin);
                _writer.Write(dataSize);
            }
            _writer?.Close();
            _writer = null;
        }
        public void AddSample(List<ushort[]> dataBlocks)
        {
            // Counts blocks, not values; each block writes its first two entries in order.
            this.SamplesAdded += dataBlocks.Count;
            dataBlocks.ForEach(s =>
            {
                _writer.Write(s[0]);
                _writer.Write(s[1]);
            });
        }
        public static byte[] StructureToByteArray(object obj)
        {
            int len = System.Runtime.InteropServices.Marshal.SizeOf(obj);
            byte[] arr = new byte[len];
            // The finally block frees this unmanaged buffer even if marshalling or copying throws.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);
            try
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(obj, ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, len);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
            return arr;
        }
    }
}
