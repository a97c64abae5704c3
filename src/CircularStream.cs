/*
 * Writes a trace stream into a ring of numbered files named base.NN.ext next to the given path, or
 * in the application base directory when the path has no folder. Initialize must run first; until
 * it does, fileStream is null and members fall through to their catch fallbacks. Initialize
 * resumes the most recently written matching file in append mode, or creates index 00. Write adds
 * bytes to written and IsOverQuota compares that count with fileQuota. A caller then calls
 * SwitchFiles, which moves to the next index and truncates that file. Each member locks on the
 * instance and swallows exceptions, returning fallback values instead.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Enterprise.Diagnostics
{
	/// <summary>
	/// Circular stream
	/// </summary>
	public class CircularStream : Stream
	{
		/// <summary>
		/// The index is padded to two digits, so base "trace", index 3 and extension ".log" give
		/// "trace.03.log".
		/// </summary>
		const string traceFileFormat = "{0:s}.{1:d2}{2:s}";
		/// <summary>
		/// Matches any index between the base name and the extension, for example "trace.*.log".
		/// </summary>
		const string traceFileFilterFormat = "{0:s}.*{1:s}";
		FileStream fileStream;
		long written;
		int currentFile;
		string stringWritten = string.Empty;
		int fileCount = 2;
		long fileQuota = 1024 * 1024;
		string fileFolder = string.Empty;
		string fileBase = string.Empty;
		string fileExt = string.Empty;

		public CircularStream(string fileName)
		{
			try
			{
				fileFolder = Path.GetDirectoryName(fileName);
				fileBase = Path.GetFileNameWithoutExtension(fileName);
				fileExt = Path.GetExtension(fileName);

				if (string.IsNullOrEmpty(fileFolder))
				{
					fileFolder = AppDomain.CurrentDomain.BaseDirectory;
				}
			}
			catch
			{
			}
		}

		public void Initialize(long fileQuota, int fileCount)
		{
			try
			{
				lock (this)
				{
					// A quota under 1024 bytes is ignored and the current value is kept.
					if (fileQuota >= 1024)
					{
						this.fileQuota = fileQuota;
					}
					// The file count can only grow here; a smaller request leaves it unchanged.
					if (this.fileCount < fileCount)
					{
						this.fileCount = fileCount;
					}

					// Determine the latest opened file
					DateTime? latestOpenedFile = null;
					string fileName = null;
					string filter = string.Format(traceFileFilterFormat, fileBase, fileExt);
					string[] fileNames = Directory.GetFiles(fileFolder, filter);

					foreach (string f in fileNames)
					{
						FileInfo fi = new FileInfo(f);
						if (!latestOpenedFile.HasValue || latestOpenedFile.Value < fi.LastWriteTimeUtc)
						{
							latestOpenedFile = fi.LastWriteTimeUtc;
							fileName = f;
						}
					}

					if (fileName != null)
					{
						// Keep the file opened for appending traces
						int begin = Path.Combine(fileFolder, fileBase).Length;
						// Cuts the index out between the dot after the base name and the
						// extension, so folder\trace.03.log yields "03". A non-numeric index makes
						// int.Parse throw, and the catch is reached without opening a new file.
						string index = fileName.Substring(begin + 1, fileName.Length - begin - fileExt.Length - 1);
						currentFile = int.Parse(index);
						string currentFileName = Path.Combine(fileFolder, string.Format(traceFileFormat, fileBase, currentFile, fileExt));
						fileStream = new FileStream(currentFileName, FileMode.Append);
						// Append mode leaves the position at the end of the file, so quota
						// counting resumes from the existing size.
						written = fileStream.Position;
					}
					else
					{
						currentFile = 0;
						string currentFileName = Path.Combine(fileFolder, string.Format(traceFileFormat, fileBase, currentFile, fileExt));
						fileStream = new FileStream(currentFileName, FileMode.Create);
						written = 0;
					}
				}
			}
			catch (Exception)
			{
				// Don't store any trace message
				Debug.Fail("Don't store any trace message...");
			}
		}

		public void SwitchFiles()
		{
			try
			{
				lock (this)
				{
					written = 0;
					fileStream.Close();
					// With two files the index alternates 0, 1, 0, so FileMode.Create below
					// overwrites the oldest file.
					currentFile = (currentFile + 1) % fileCount;
					string currentFileName = Path.Combine(fileFolder, string.Format(traceFileFormat, fileBase, currentFile, fileExt));
					fileStream = new FileStream(currentFileName, FileMode.Create);
				}
			}
			catch (Exception)
			{
				// Don't store any trace message
				Debug.Fail("Don't store any trace message...");
			}
		}

		public bool IsOverQuota
		{
			get
			{
				lock (this)
				{
					// Reaching the quota exactly already counts as over.
					return written >= fileQuota;
				}
			}
		}

		public override bool CanRead
		{
			get
			{
				try
				{
					lock (this)
					{
						return fileStream.CanRead;
					}
				}
				catch (Exception)
				{
					// A failure reports the stream as readable rather than throwing.
					return true;
				}
			}
		}

		public override bool CanSeek
		{
			get
			{
				try
				{
					lock (this)
					{
						return fileStream.CanSeek;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public override long Length
		{
			get
			{
				try
				{
					lock (this)
					{
						return fileStream.Length;
					}
				}
				catch (Exception)
				{
					return -1;
				}
			}
		}

		public override long Position
		{
			get
			{
				try
				{
					lock (this)
					{
						return fileStream.Position;
					}
				}
				catch (Exception)
				{
					return -1;
				}
			}
			set
			{
				try
				{
					lock (this)
					{
						fileStream.Position = value;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public override bool CanWrite
		{
			get
			{
				try
				{
					lock (this)
					{
						return fileStream.CanWrite;
					}
				}
				catch (Exception)
				{
					return true;
				}
			}
		}

		public override void Flush()
		{
			try
			{
				lock (this)
				{
					fileStream.Flush();
				}
			}
			catch (Exception)
			{
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			try
			{
				lock (this)
				{
					return fileStream.Seek(offset, origin);
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public override void SetLength(long value)
		{
			try
			{
				lock (this)
				{
					fileStream.SetLength(value);
				}
			}
			catch (Exception)
			{
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			try
			{
				lock (this)
				{
					fileStream.Write(buffer, offset, count);
					// Counts the requested bytes only after the underlying write has returned
					// without an exception.
					written += count;
				}
			}
			catch (Exception)
			{
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			try
			{
				lock (this)
				{
					return fileStream.Read(buffer, offset, count);
				}
			}
			catch (Exception)
			{
				// Nothing could be read: 0 tells the caller that the stream has ended.
				return 0;
			}
		}

		public override void Close()
		{
			try
			{
				lock (this)
				{
					fileStream.Close();
				}
			}
			catch
			{
			}
		}
	}
}
