/*
 * Stores, checks, loads and deletes text files in the Android app's private internal storage, as
 * the Android implementation of DataPersistenceBase. Store writes the whole text and then records
 * the current time under a saved_at key in a SimpleStorage group. Delete first probes the file
 * with HasStoredFile, so deleting a missing file does nothing.
 */
using System;
using System.IO;
using Android.Content;
using PerpetualEngine.Storage;

namespace ManagementBase
{
    public class DataPersistenceDroid : DataPersistenceBase
    {
        private Context context;

        public DataPersistenceDroid(Context context)
        {
            this.context = context;
        }

        public override void Store(string filename, string data)
        {
            // FileCreationMode.Private replaces any existing content of the file rather than
            // appending to it.
            using (var output = new StreamWriter(context.OpenFileOutput(filename, FileCreationMode.Private)))
            {
                output.Write(data);
            }
            SimpleStorage.EditGroup("ManagementDataPersistence").Put("saved_at", DateTime.Now);
        }

        public override bool HasStoredFile(string filename)
        {
            // Existence is tested by opening and closing the file; any failure to open counts as
            // missing.
            try
            {
                context.OpenFileInput(filename).Dispose();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public override string Load(string filename)
        {
            // Unlike HasStoredFile, a missing file makes this throw.
            using (var input = new StreamReader(context.OpenFileInput(filename)))
            {
                return input.ReadToEnd();
            }
        }

        protected override void Delete(string filename)
        {
            if (HasStoredFile(filename))
            {
                context.DeleteFile(filename);
            }
        }
    }
}
