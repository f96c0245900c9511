/*
 * Checks the edge-case rules of the engine's utility classes: XML files with an unbalanced node
 * are refused, enum names round-trip, and the byte buffer pool grows and reuses buffers. It also
 * covers buffers filled from a byte range, fade timing over many frames, number appending, the
 * rotation built from a normal, and screen mode choice. The two screen-mode tests change the
 * static BrainRoot.EngineSettings, so each stores its own settings first and rebuilds the standard
 * layout at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BrainEngine;
using BrainEngine.BrainEngine2;
using BrainEngine.BrainMemory;
using BrainEngine.BrainParticleSpace;
using BrainEngine.Interface;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrainEngine.Tests
{
    public class UtilityRuleTests
    {
        [Fact]
        public void XmlFileWithAnOpenNodeIsNotSaved()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            BrainXmlWriter writer = new BrainXmlWriter();
            writer.StartNode("Effect");
            writer.StartNode("Emitter");
            writer.CloseNode();

            // Two nodes were opened and only one was closed, so the test expects CloseFile to
            // throw.
            Assert.ThrowsAny<Exception>(() => writer.CloseFile(path));
            // After the failed close, no partial file may be left at the path.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void XmlEnumLookupsReadBackEveryWrittenName()
        {
            // Each enum value's ToString name must parse back to the same value, so a value added
            // to any of these enums needs a matching name in the reader.
            foreach (EmitterType value in Enum.GetValues(typeof(EmitterType)))
                Assert.Equal(value, BrainXmlReader.GetEmitterType(value.ToString()));
            foreach (ScreenAlignmentType value in Enum.GetValues(typeof(ScreenAlignmentType)))
                Assert.Equal(value, BrainXmlReader.GetScreenAlignment(value.ToString()));
            foreach (BrainEmitterSpawnType value in Enum.GetValues(typeof(BrainEmitterSpawnType)))
                Assert.Equal(value, BrainXmlReader.GetSpawnType(value.ToString()));
            foreach (ParticleForceType value in Enum.GetValues(typeof(ParticleForceType)))
                Assert.Equal(value, BrainXmlReader.GetParticleForceType(value.ToString()));
            foreach (EmitterSpecialEffect value in Enum.GetValues(typeof(EmitterSpecialEffect)))
                Assert.Equal(value, BrainXmlReader.GetEmitterSpecialEffect(value.ToString()));
            foreach (Blend value in Enum.GetValues(typeof(Blend)))
                Assert.Equal(value, BrainXmlReader.GetBlend(value.ToString()));
            foreach (CompareFunction value in Enum.GetValues(typeof(CompareFunction)))
                Assert.Equal(value, BrainXmlReader.GetAlphaCompare(value.ToString()));
            // "Explosion" is a valid name elsewhere, so rejecting "explosion" shows that the
            // lookup expects the exact casing.
            Assert.ThrowsAny<Exception>(() => BrainXmlReader.GetEmitterType("explosion"));
        }

        [Fact]
        public void PoolGrowsPastItsBuffersAndHandsBackReleasedOnes()
        {
            BrainByteBufferPool pool = new BrainMemoryManager().ByteBufferPool;
            HashSet<BrainByteBuffer> acquired = new HashSet<BrainByteBuffer>();
            // HashSet.Add returns false on a repeat, so every one of the 201 acquisitions must
            // hand out a distinct buffer, including those past the pool's starting supply.
            for (int i = 0; i < 201; i++)
                Assert.True(acquired.Add(pool.AcquireByteBuffer()));

            // HashSet order is not defined, so this picks an arbitrary buffer; any one will do,
            // because the released buffer is expected to be the next one handed out.
            BrainByteBuffer released = new List<BrainByteBuffer>(acquired)[100];
            pool.ReleaseLock(released);
            Assert.Same(released, pool.AcquireByteBuffer());
        }

        [Fact]
        public void BufferAcquiredFromARangeReadsFromItsStart()
        {
            List<byte> bytes = new List<byte> { 0xEE, 0xEE };
            bytes.AddRange(BitConverter.GetBytes(42));
            BrainByteBuffer buffer = new BrainByteBuffer(16);
            // Writing and reading an int first moves the read position off zero, so the assertion
            // below proves that Acquire resets it.
            buffer.AddBytes(7);
            buffer.ReadInt();
            // Copies the 4 bytes starting at index 2, which skips the two 0xEE markers and leaves
            // only the bytes of 42.
            buffer.Acquire(bytes, 2, 4);

            Assert.Equal(42, buffer.ReadInt());
            // The buffer must hold just the 4 copied bytes, not its capacity of 16 or the int
            // written before.
            Assert.Equal(4, buffer.ToByteArray().Length);
        }

        [Theory]
        [InlineData(0f, 0f, 127.5f)]    // half of a 2 s fade-in: half way up
        [InlineData(8f, 255f, 127.5f)]  // half of the 2 s fade-out that ends a 10 s life: half way down
        [InlineData(4f, 100f, 100f)]    // between the fades alpha holds
        public void FadesTakeTheirLength(float start_age, float alpha, float expected)
        {
            // 25 frames of 0.04 s give 1 s in all. Starting at age 0, that is half of the 2 s
            // fade-in (255 × 0.5 = 127.5). Starting at age 8, it is half of the fade-out that
            // begins 2 s before the 10 s life ends.
            for (int frame = 0; frame < 25; frame++)
                alpha = FadeInOut.UpdateFading(0.04f, 0f, start_age + frame * 0.04f, 10f, 1f, 2f, 2f, alpha);

            // Comparing to two decimal places absorbs the float error that builds up from summing
            // 25 frame steps.
            Assert.Equal(expected, alpha, 2);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1203)]
        [InlineData(-45)]
        [InlineData(int.MinValue)]
        public void NumbersAreAppendedWithoutStrings(int number)
        {
            StringBuilder builder = new StringBuilder("x");
            // The int.MinValue case matters because its negation does not fit in an int, yet the
            // text must still match int's own ToString.
            BrainHelper.StringBuilderAppend(builder, number);
            Assert.Equal("x" + number, builder.ToString());
        }

        [Theory]
        [InlineData(0f, 1f, 0f)]
        [InlineData(0f, 0.6f, -0.8f)]
        [InlineData(0f, -1f, 0f)]
        public void MatrixFromANormalTurnsUpOntoIt(float x, float y, float z)
        {
            Vector3 normal = new Vector3(x, y, z);
            Vector3 up = Vector3.Transform(Vector3.Up, BrainHelper.CreateMatrixRotationNormal(normal));
            // Allows 1e-4 of float error between the rotated Up vector and the normal.
            Assert.True(Vector3.Distance(normal, up) < 1e-4f, "got " + up);
        }

        [Fact]
        public void WidescreenThatIsNot16To9TakesTheTallerLayout()
        {
            BrainRoot.EngineSettings = new EngineSettings(EngineSettingsPlatform.Windows);
            // 1280×800 is 16:10 (ratio 1.6), not 16:9 (about 1.78), yet the test expects it to
            // count as widescreen with a virtual height of 1000.
            BrainRoot.EngineSettings.ResolutionWidth = 1280;
            BrainRoot.EngineSettings.ResolutionHeight = 800;
            // The call takes no arguments, so the resolution has to be stored on
            // BrainRoot.EngineSettings before it.
            EngineSettings.DetermineAndSetScreenMode();

            Assert.True(BrainRoot.IsWidescreen);
            Assert.Equal(1000f, InterfaceDevice.VirtualHeight);
            // Screen mode is static shared state, so the default Windows settings are put back for
            // the tests that run after this one.
            BrainRoot.EngineSettings = new EngineSettings(EngineSettingsPlatform.Windows);
            EngineSettings.DetermineAndSetScreenMode(); // back to the standard layout for other tests
        }
    }
}
