/*
 * Saves a byte array as an image in the shared Pictures collection through MediaStore. It inserts
 * a row with a display name, MIME type and relative path, then writes the bytes to the stream
 * opened on the returned URI. Any exception is written to the console and the method returns
 * false; otherwise it returns true.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using System;
using System.IO;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public static class SavePictureService
{
    public static bool SavePicture(byte[] arr, string imageName)
    {
        ContentValues values = new ContentValues();
        values.Put(MediaStore.IMediaColumns.DisplayName, imageName);
        values.Put(MediaStore.IMediaColumns.MimeType, "image/jpg");
        values.Put(MediaStore.IMediaColumns.RelativePath, "Pictures/" + "relativePath");

        try
        {
            // Depends on MainActivity.Instance being set, since its ContentResolver is used for
            // both the insert and the output stream.
            var uri = MainActivity.Instance.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
            Stream os = MainActivity.Instance.ContentResolver.OpenOutputStream(uri);
            os.Write(arr, 0, arr.Length);
            os.Flush();
            os.Close();
        }
        catch (Exception e)
        {
            System.Console.Write(e.ToString());
            return false;
        }
        values.Put(MediaStore.IMediaColumns.IsPending, 1);
        return true;
    }
}
