/*
 * Copies one stream into another in 32 KB chunks, then flushes and closes both.
 */
using System;
using System.IO;

namespace Melleto.Core
{
    public class FunATT
    {
        public void Save(Stream rStream, Stream wStream)
        {
            int bufferSize = 32768;
            Byte[] buffer = new Byte[bufferSize];

            int bytesRead = rStream.Read(buffer, 0, bufferSize);
            while (bytesRead > 0)
            {
                // Writes only bytesRead bytes, since a read may fill just part of the buffer.
                wStream.Write(buffer, 0, bytesRead);
                bytesRead = rStream.Read(buffer, 0, bufferSize);
            }

            rStream.Flush();
            rStream.Close();

            wStream.Flush();
            wStream.Close();
        }
    }
}
