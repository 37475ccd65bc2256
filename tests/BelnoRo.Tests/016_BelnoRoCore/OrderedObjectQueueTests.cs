using System.Collections.Generic;
using BelnoRo.Core.Data.Queue;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class OrderedObjectQueueTests
    {
        /// <summary>
        /// Frames of an 8-bit counter that arrive out of order around the wrap come out in order.
        /// </summary>
        [Fact]
        public void FramesReorderedAcrossTheCounterWrapComeOutInOrder()
        {
            var processed = new List<int>();
            var queue = new OrderedObjectQueue<Frame>(10, byte.MaxValue, (frame, forced) => processed.Add(frame.OrderCounter));

            foreach (var counter in new[] { 254, 0, 2, 255, 1, 3 })
                queue.Add(new Frame { OrderCounter = counter });

            Assert.Equal(new[] { 254, 255, 0, 1, 2, 3 }, processed);
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void EachProcessedFrameIsCountedOnce()
        {
            var queue = new OrderedObjectQueue<Frame>(10, byte.MaxValue, (frame, forced) => { });

            foreach (var counter in new[] { 0, 2, 1 })
                queue.Add(new Frame { OrderCounter = counter });

            Assert.Equal(3, queue.Processed);
        }

        private sealed class Frame : IOrderedObject
        {
            public int OrderCounter { get; set; }
        }
    }
}
