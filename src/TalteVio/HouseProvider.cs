using Android.Content;
using Android.Database;
using Android.OS;
using Localization;

namespace BriroViaSetup
{
    /// <summary>
    /// The provider that the setup activity names to the other My BriroVia apps (content://com.brirovia.school.provider):
    /// it serves this app's save to them and to this app itself (RestoreHouseFromDiff, LoadCacheFile, WaitForTimestamp
    /// and FindLatestCacheFile read saves only through content:// URIs). Read only: the files are the ones
    /// ResourceCache writes under FilesDir.
    /// </summary>
    internal class HouseProvider : ContentProvider
    {
        public override bool OnCreate()
        {
            return true;
        }

        public override ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
        {
            string path = uri.Path;
            // the house diff (SaveCacheFile), whatever version the reader asks for
            if (path.StartsWith(ResourceStrings.DecryptResourceString(37310)))
            {
                path = ResourceStrings.DecryptResourceString(7030) + "/Content.dmp";
            }
            // the people bar (SaveCompressedData)
            else if (path == ResourceStrings.DecryptResourceString(36634))
            {
                path = ResourceStrings.DecryptResourceString(7030) + "/" + ResourceStrings.DecryptResourceString(38622);
            }
            // the save marker (SaveCacheFile) and the write lock (CheckWriteAccess)
            else if (path != ResourceStrings.DecryptResourceString(39146) && path != ResourceStrings.DecryptResourceString(38708))
            {
                throw new Java.IO.FileNotFoundException(uri.ToString());
            }
            return ParcelFileDescriptor.Open(new Java.IO.File(Context.FilesDir.AbsolutePath + path), ParcelFileMode.ReadOnly);
        }

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return null;
        }

        public override string GetType(Android.Net.Uri uri)
        {
            return null;
        }

        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            return null;
        }

        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            return 0;
        }

        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            return 0;
        }
    }
}
