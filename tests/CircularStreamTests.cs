/*
 * Tests CircularStream, which writes under numbered names derived from a base path (trace.log
 * gives trace.00.log, trace.01.log and so on). It reports IsOverQuota once the current file
 * reaches the quota and moves to the next file on SwitchFiles, wrapping to the first after the
 * last. Each test gets its own temporary folder, which Dispose deletes.
 */
using System;
using System.IO;
using Xunit;

namespace Enterprise.Diagnostics.Tests
{
    public class CircularStreamTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("circular").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string TraceFile(string name)
        {
            return Path.Combine(folder, name);
        }

        private static void Write(CircularStream stream, int count)
        {
            stream.Write(new byte[count], 0, count);
        }

        [Fact]
        public void SwitchesAndWrapsAround()
        {
            var stream = new CircularStream(TraceFile("trace.log"));
            stream.Initialize(1024, 3);
            for (int file = 0; file < 3; file++)
            {
                // File n first gets 1000 + n bytes, which stays under the 1024-byte quota; the
                // next 24 bytes bring it to 1024 + n, and file 0 shows the flag rises at exactly
                // 1024.
                Write(stream, 1000 + file);
                Assert.False(stream.IsOverQuota);
                Write(stream, 24);
                Assert.True(stream.IsOverQuota);
                stream.SwitchFiles();
                Assert.False(stream.IsOverQuota);
            }
            // After the third switch the stream has wrapped to trace.00.log, which is emptied and
            // then holds only these 10 bytes.
            Write(stream, 10);
            stream.Close();

            Assert.Equal(10, new FileInfo(TraceFile("trace.00.log")).Length);
            Assert.Equal(1025, new FileInfo(TraceFile("trace.01.log")).Length);
            Assert.Equal(1026, new FileInfo(TraceFile("trace.02.log")).Length);
            Assert.Equal(3, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void IgnoresSmallQuotaAndFewerFiles()
        {
            var stream = new CircularStream(TraceFile("trace.log"));
            stream.Initialize(100, 1);
            // Initialize(100, 1) acts as if the quota were above 2048 bytes and there were two
            // files. The second SwitchFiles therefore wraps back to trace.00.log and empties it,
            // which leaves it at 0 bytes.
            Write(stream, 2048);
            Assert.False(stream.IsOverQuota);
            stream.SwitchFiles();
            Write(stream, 5);
            stream.SwitchFiles();
            stream.Close();

            Assert.Equal(0, new FileInfo(TraceFile("trace.00.log")).Length);
            Assert.Equal(5, new FileInfo(TraceFile("trace.01.log")).Length);
        }

        [Fact]
        public void ResumesLatestWrittenFile()
        {
            File.WriteAllBytes(TraceFile("trace.00.log"), new byte[10]);
            File.WriteAllBytes(TraceFile("trace.01.log"), new byte[1000]);
            // Ageing trace.00.log makes trace.01.log the latest-written file, so that is the one
            // Initialize reopens and appends to: 1000 + 24 = 1024 reaches the quota.
            File.SetLastWriteTimeUtc(TraceFile("trace.00.log"), DateTime.UtcNow.AddMinutes(-1));

            var stream = new CircularStream(TraceFile("trace.log"));
            stream.Initialize(1024, 2);
            Assert.False(stream.IsOverQuota);
            Write(stream, 24);
            Assert.True(stream.IsOverQuota);
            stream.Close();

            Assert.Equal(1024, new FileInfo(TraceFile("trace.01.log")).Length);
            Assert.Equal(10, new FileInfo(TraceFile("trace.00.log")).Length);
        }

        [Fact]
        public void MissingFolderStoresNothing()
        {
            // When the folder does not exist, writes, switches and reads all succeed without
            // creating anything, and Read returns 0.
            var stream = new CircularStream(Path.Combine(folder, "missing", "trace.log"));
            stream.Initialize(1024, 2);
            Write(stream, 2048);
            stream.SwitchFiles();
            stream.Close();

            Assert.False(stream.IsOverQuota);
            Assert.Equal(0, stream.Read(new byte[4], 0, 4));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }
    }
}
