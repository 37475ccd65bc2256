/*
 * Writes timed labels for a WAV recording to a .txt file beside it, which the constructor creates
 * or overwrites. StartLable queues a label at the current time, LablesFinished ends and writes all
 * queued labels at one shared time, and Close closes the file.
 */
using System.Collections.Concurrent;
using System.IO;

namespace BelnoRo.Core.Data
{
    public class LableTrackGenerator
    {
        private readonly WAVGenrator _wavGenerator;
        private readonly StreamWriter _writer;
        private readonly ConcurrentQueue<AudacityLabel> _labels = new ConcurrentQueue<AudacityLabel>();

        public LableTrackGenerator(WAVGenrator wavGen)
        {
            string labelsPath = Path.Combine(Path.GetDirectoryName(wavGen.FilePath),
                Path.GetFileNameWithoutExtension(wavGen.FilePath) + @".txt");

            FilePath = labelsPath;

            _wavGenerator = wavGen;
            _writer = new StreamWriter(File.Open(labelsPath, FileMode.Create));
        }

        public string FilePath { get; }

        public void StartLable(bool valueItem, string lableText)
        {
            // Time in seconds is samples added divided by sample rate; e.g. 22050 samples at 44100
            // Hz gives 0.5 s.
            var label = new AudacityLabel(valueItem, (double) _wavGenerator.SamplesAdded / _wavGenerator.SampleRate,
                lableText);
            _labels.Enqueue(label);
        }

        public void LablesFinished()
        {
            // Only labels queued when the call starts are written; any added during the loop wait
            // for the next call.
            int c = _labels.Count;
            double stopOffset = (double) _wavGenerator.SamplesAdded / _wavGenerator.SampleRate;
            while (--c >= 0 && _labels.TryDequeue(out AudacityLabel label))
            {
                label.Finished(stopOffset);
                _writer.WriteLine(label.ToString());
            }
        }

        public void Close()
        {
            _writer?.Close();
        }
    }
}
