using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Prototype.Business.Val
{
    /// <summary>
    /// Detects password protection in legacy compound-file Office documents by scanning raw bytes,
    /// without parsing the full file format.
    /// </summary>
    public class MsOfficeHelper
    {
        public MsOfficeHelper()
        {
        }

        // Return true if the fileName represents a password protected MS Office 97-2007
        // document. This means .doc, .xls, xlst, .xls, .xltx,
        // .dotm, .ppt, .pptx, .potm, .ppsm, .mpp, etc.
        //
        // Throws an exception if the file doesn't exist or is
        // not an MS Office document.
        public bool IsPasswordProtected(string fileName)
        {
            using (FileStream fs = System.IO.File.OpenRead(fileName))
                return IsPasswordProtected(fs);
        }

        // Return true if the stream is a password protected MS Office
        // 97-2007 document. The received stream must be seekable.
        private bool IsPasswordProtected(Stream stream)
        {
            // Minimum file size < 4k, so let's just assume
            // this isn't a password protected MS Office doc
            if (stream.Length < 4096)
                return false;

            // Always check the start of the stream before
            // doing anything else
            stream.Seek(0, SeekOrigin.Begin);

            // Get the first 32 bytes of the stream
            byte[] begBytes = new byte[32];

            ReadBytes(stream, begBytes);

            // Definitely not an MS Office document, if these
            // bytes look like a zip file
            // 0×504B0304 = PK..
            if (begBytes[0] == 0x50
                && begBytes[1] == 0x4B)
                return false;

            // Are the first 8 bytes D0CF11E0A1B11AE1? If
            // so, this is an MS Office doc, otherwise it
            // isn't
            // 0xD0CF11E0A1B11AE1
            if (begBytes[0] != 0XD0
                || begBytes[1] != 0XCF)
                return false;

            // A little bit special for the next bytes: this is
            // the bit shift magnitude that we need later
            int shftMag = (int)begBytes[30];

            // 2023-07-11: shiftMag values higher than 16 or lower than 8
            // are considered malformed and handled as unencrypted, see
            // https://learn.microsoft.com/en-us/openspecs/windows_protocols/ms-one/26b11579-0196-47a9-80f1-4e64cd5c4e07
            // (MUST be a value of 0x09 (when using 512-byte sectors) or a value of 0x0C (when using 4096-byte sectors)
            if (shftMag < 8 || shftMag > 16)
                return false;

            // Equals 1 << shftMag, the sector size; e.g. shftMag 9 gives 512 and 12 gives 4096.
            var bitRight = 2 << (shftMag - 1);

            // We do need to move to the beginning...
            long curPos = Math.Min(0x8000, stream.Length);

            stream.Seek(0, SeekOrigin.Begin);

            var fiftyTwoK = new byte[curPos];

            ReadBytes(stream, fiftyTwoK);

            // Is our check OK?
            if (isChk(stream, fiftyTwoK, bitRight))
                return true;

            // Otherwise, move to the end and check there
            stream.Seek(-curPos, SeekOrigin.End);

            var fiftyTwoKEnd = new byte[curPos];

            ReadBytes(stream, fiftyTwoKEnd);

            return isChk(stream, fiftyTwoKEnd, bitRight);
        }

        // Read bytes until the array has been filled
        // or we've run out of file
        private void ReadBytes(Stream stream, byte[] bytes)
        {
            // Stream.Read may return fewer bytes than asked, so it loops until the buffer is full
            // or the stream ends.
            int offset, numBytes = bytes.Length;

            while (numBytes > 0 && (offset = stream.Read(bytes, bytes.Length - numBytes, numBytes)) > 0)
                numBytes -= offset;

            if (numBytes > 0)
                throw new EndOfStreamException();
        }

        // Check if the MS Office file contains a password check
        // in its bytes

        private bool isChk(Stream stream, byte[] bytes, int byteRight)
        {
            try
            {
                // ASCII decoding lets the marker names be found by plain string search; the index
                // into the string equals the byte index.
                string allBytes = Encoding.ASCII.GetString(bytes, 0, bytes.Length);

                // Early MS Office documents just include a terminator
                // and then a schema that doesn't have a password check
                if (allBytes.Contains("TERMINATE") || allBytes.Contains("Terminate"))
                    return false;

                // Get the directory index
                var idxPos = allBytes.IndexOf("Encrypted",
                    System.StringComparison.InvariantCulture);

                if (idxPos >= 0)
                {
                    // Same as idxPos + (128 - 12), just using hex
                    var dirOffset = BitConverter.ToInt32(bytes, idxPos + 0x74);

                    // Same as firstDirOffset + (2 + magic) * (2 ^ shift)
                    // or just fudging it for files < 128k
                    var sectId = 0x200 + dirOffset * byteRight;

                    // Does the directory list have a password?
                    if (sectId + 16 > stream.Length)
                        return false;

                    var buf = new byte[16];

                    stream.Seek(sectId, SeekOrigin.Begin);

                    ReadBytes(stream, buf);

                    var y = BitConverter.ToInt16(buf, 10);

                    // Bit 0x100 of the 16-bit value at offset 10 is taken as the encrypted flag.
                    return (y & 256) == 256;
                }

                // Or within a Workbook entry in the stream --
                // i.e. early Excel documents
                idxPos = allBytes.IndexOf("W\0o\0r\0k\0b\0o\0o\0k\0", StringComparison.Ordinal);

                if (idxPos >= 0)
                {
                    // This is a lazy way of doing things but CBF
                    // SEEKING...
                    var firstDirOffset = BitConverter.ToInt32(bytes, idxPos + 0x74);

                    // This is the 512 root plus 128 * firstDirOffset
                    // x + 128 = 512 + o * 128
                    // x = 128 * (o + 4)
                    // so, x = 128 * (o + 4)
                    var sectId = 0x200 + firstDirOffset * byteRight;

                    // All correct, since the o-record is exactly 128
                    // bytes long, then o=(sectId-(0x200))/128
                    // gives 2... yes, 2 directory entries we need to
                    // go over
                    if (sectId + 256 > stream.Length)
                        return false;

                    // We really need to read a seek position so just
                    // chuck the bytes into a storage array
                    var buf = new byte[256];

                    stream.Seek(sectId, SeekOrigin.Begin);

                    ReadBytes(stream, buf);

                    // e.g. CompObj, Workbook, SummaryInformation only
                    // Word check
                    short sig = BitConverter.ToInt16(buf, 0);
                    short size = BitConverter.ToInt16(buf, 2);

                    // Anything other than record type 0x0809 at the start means no check, so not
                    // protected.
                    if (sig != 0x0809)
                        return false;

                    // Cycle through these to see what I might see. Skip
                    // the first 4 bytes as we know what we're doing. Why
                    // stop at 16? Just in case there's some weirdo versions
                    // of Word floating around somewhere...
                    var skipLen = 4 + size;
                    var undont = 16;

                    // Walks up to 16 records by their length fields; 0x002F means protected,
                    // 0x000A ends the walk. A walk past the 256-byte buffer throws
                    // ArgumentException and yields false.
                    do
                    {
                        sig = BitConverter.ToInt16(buf, skipLen);

                        if (sig == 0x002F)
                            return true;

                        size = BitConverter.ToInt16(buf, 2 + skipLen);
                        skipLen += 4 + size;

                        undont--;
                    }
                    while (sig != 0x000A && undont > 0);
                }
            }
            catch (Exception e)
            {
                // Only argument errors from out-of-range offsets mean "not protected"; I/O errors
                // such as EndOfStreamException propagate to the caller.
                if (e is ArgumentException)
                    return false;

                throw;
            }

            return false;
        }
    }
}
