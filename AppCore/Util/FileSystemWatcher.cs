/*
 * Polls one directory on a background thread and raises FilesChanged on the UI thread with the
 * paths that appeared since the previous poll. StartWatching replaces any running poller. Each
 * poll lists the directory, compares the listing with CurrentFiles by full path, fires the event
 * for new paths and stores the listing for the next comparison.
 */
using System;
using System.Collections.Generic;
using Device = Xamarin.Forms.Device;
using System.IO;
using System.Threading;
using System.Linq;
using PerpetualEngine.Storage;

namespace AppCore.Util
{
    public class FileSystemWatcher
    {
        Thread _directoryWatcher;
        int _watchTimeSpanMilliseconds;
        string _directory;

        readonly IEqualityComparer<string> _fileInfoEqualityComparer = new FileInfoEqualityComparer();

        /// <summary>
        /// Starts with an empty handler so invoking it never needs a null check, even with no
        /// subscribers.
        /// </summary>
        public event Action<List<string>> FilesChanged = a => { };

        public FileSystemWatcher(string directory, int watchTimeSpanMilliseconds = 5000)
        {
            _directory = directory;
            _watchTimeSpanMilliseconds = watchTimeSpanMilliseconds;
        }

        /// <summary>
        /// Aktuell überwachte Dateien
        /// </summary>
        public string[] CurrentFiles
        {
            get;
            private set;
        }

        public void StartWatching()
        {
            try
            {
                // Stopping first interrupts any previous poller before the new thread is created.
                StopWatching();
                _directoryWatcher = new Thread(WatchDirectory);
                _directoryWatcher.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot start file system watcher", ex);
            }
        }

        public void StopWatching()
        {
            try
            {
                if (_directoryWatcher != null)
                {
                    // Interrupt makes the thread's current or next Thread.Sleep throw
                    // ThreadInterruptedException; the catch in WatchDirectory logs it, ending the
                    // loop.
                    _directoryWatcher.Interrupt();
                    _directoryWatcher = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot stop file system watcher", ex);
            }
        }

		void WatchDirectory()
		{			
			try
			{
				// A missing or empty path ends the thread after one message; the directory is not
				// checked again.
				if (string.IsNullOrEmpty(_directory) || !Directory.Exists(_directory))
				{
					Console.WriteLine($"Directory '{_directory}' doesnt exist!");

					return;
				}

				while (_directoryWatcher.IsAlive)
				{
					var files = Directory.GetFiles(_directory);
					var diffFiles = ComputeDiffFiles(files);

					// The first poll always fires with every file, even when the directory is
					// empty. After that only additions are reported; deletions are not reported,
					// but they leave CurrentFiles, so a file created again counts as added.
					if (CurrentFiles == null || diffFiles.Count > 0)
					{
						FireFilesChangedOnMainThread(diffFiles);
					}
					CurrentFiles = files;

					Thread.Sleep(_watchTimeSpanMilliseconds);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Some error occurs in watching directory {_directory}: {ex}");
			}
		}

        /// <summary>
        /// Returns the listed paths absent from the previous listing, comparing by full path, and
        /// every path on the first poll. Example: previous [a, b] and now [b, c] give [c].
        /// </summary>
        List<string> ComputeDiffFiles(string[] files)
        {
            if (CurrentFiles == null)
                return files.ToList();

            var exceptFromFiles = files.Except(CurrentFiles, _fileInfoEqualityComparer);
            return exceptFromFiles.ToList();
        }

        void FireFilesChangedOnMainThread(List<string> diffFiles)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
				try
				{
					// Handler exceptions are caught and logged here on the main thread instead of
					// propagating.
					FilesChanged(diffFiles);
				}
				catch (Exception e)
				{
					Console.WriteLine($"Some error occurs in FilesChanged-event {e.Message}", e);
				}
			});
        }
    }

    /// <summary>
    /// Treats two paths as equal when they resolve to the same absolute path, so relative and
    /// absolute forms of one file match. The comparison is case-sensitive, and GetHashCode hashes
    /// the same full path so it agrees with Equals.
    /// </summary>
    class FileInfoEqualityComparer : IEqualityComparer<string>
    {
        public bool Equals(string fileA, string fileB)
        {
            var fileInfoA = new FileInfo(fileA);
            var fileInfoB = new FileInfo(fileB);

            return fileInfoA.FullName.Equals(fileInfoB.FullName);
        }

        public int GetHashCode(string file)
        {
            var fileInfo = new FileInfo(file);
            return fileInfo.FullName.GetHashCode();
        }
    }
}
