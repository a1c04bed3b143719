/*
 * Extracts one named entry from a zip archive held in a stream or byte array and returns its
 * bytes. It relies on Silverlight's Application.GetResourceStream, which reads a file out of a zip
 * package by relative URI.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using ICSharpCode.SharpZipLib.Zip;

namespace TorveNor.SL.Utilities
{
    public static class ZipUtilities
    {
        private const string DEFAULT_FILE_NAME = "data.dat";


        public static byte[] UnZipStream( Stream zipStream, string fileName = DEFAULT_FILE_NAME )
        {
            using ( Stream uncompressedStreanm = LoadFromZipPackage( fileName, zipStream ) )
            {
                // The buffer is sized from the entry stream's Length, so the whole entry comes
                // back as one array.
                byte[] unzippedData = new byte[uncompressedStreanm.Length];

                int s = 0;
                int offset = 0;
                // Read may return fewer bytes than asked, so reading repeats until it returns 0;
                // once the buffer is full the requested count is 0 and the loop ends.
                do
                {
                    s = uncompressedStreanm.Read( unzippedData, offset, unzippedData.Length - offset );
                    offset += s;
                } while ( s > 0 );

                return unzippedData;
            }
        }

        public static byte[] UnZipArray( byte[] data, string fileName = DEFAULT_FILE_NAME )
        {
            using ( MemoryStream zipStream = new MemoryStream( data ) )
            {
                return UnZipStream( zipStream, fileName );
            }
        }



        private static Stream LoadFromZipPackage( string relativeUriString, Stream zipPackageStream )
        {
            Uri relativeUri = new Uri( relativeUriString, UriKind.Relative );
            StreamResourceInfo zip = new StreamResourceInfo( zipPackageStream, null );

            // A null result means the named entry was not found in the archive, which is turned
            // into an exception.
            StreamResourceInfo sri = Application.GetResourceStream( zip, relativeUri );
            if ( sri == null )
                throw new Exception( String.Format( "Error decompressing '{0}'. Application.GetResourceStream returned null", relativeUriString ) );

            return sri.Stream;
        }
    }
}
