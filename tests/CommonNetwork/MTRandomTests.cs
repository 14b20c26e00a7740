/*
 * Checks MTRandom: one seed, numeric or a string, always gives the same sequence, while different
 * seeds differ. Values stay within 0 to 1, and the point helpers stay inside the unit disk, cube
 * and sphere.
 */
using Xunit;

namespace Tests.CommonNetwork
{
    public class MTRandomTests
    {
        [Fact]
        public void OneSeedGivesOneSequenceAndAPhraseSeedsToo()
        {
            var a = new MTRandom(32566);
            var b = new MTRandom(32566);
            var c = new MTRandom(32567);
            var first = Enumerable.Range(0, 50).Select(_ => a.value()).ToArray();
            Assert.Equal(first, Enumerable.Range(0, 50).Select(_ => b.value()).ToArray());
            Assert.NotEqual(first, Enumerable.Range(0, 50).Select(_ => c.value()).ToArray());
            Assert.All(first, v => Assert.InRange(v, 0f, 1f));
            Assert.Equal(new MTRandom("seed").value(), new MTRandom("seed").value());
        }

        [Fact]
        public void PointsFallInsideTheDiskCubeAndSphere()
        {
            var rand = new MTRandom(7);
            for (int i = 0; i < 500; i++)
            {
                // The bound of 1.0001 allows for float rounding at the edge of the unit disk.
                Assert.InRange(rand.PointInADisk().magnitude, 0f, 1.0001f);
                var cube = rand.PointInACube();
                Assert.True(Math.Abs(cube.x) <= 1f && Math.Abs(cube.y) <= 1f && Math.Abs(cube.z) <= 1f);
                Assert.InRange(rand.PointInASphere().magnitude, 0f, 1.0001f);
                // Points on the sphere must lie within 0.001 of radius 1.
                Assert.InRange(rand.PointOnASphere().magnitude, 0.999f, 1.001f);
            }
        }
    }
}
