using System;
using System.Text;

/// <summary>
/// Keeps up to four bytes between GetChars calls so that a stream split at any byte offset decodes
/// like one contiguous buffer.
/// </summary>
internal abstract class Utf32DecoderBase : Decoder
{
 // It is used internally to keep track of which byte is coming next.
 internal int pendingByteCount;
 /// <summary>
 /// Decodes whole 4-byte units from the range and returns the number of chars written; any trailing
 /// partial unit is left to the caller.
 /// </summary>
 internal abstract int DecodeBlock(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex);

 // It is used internally by GetChars() because it
 // works in terms of 32-bit chars.
 internal byte[] pendingBytes = new byte[4];
 protected Utf32DecoderBase() { }

 public override int GetCharCount(byte[] bytes, int index, int count)
 {
  var length = count;
  // Counts the chars of whole 4-byte units only, including bytes held over from the previous call;
  // for example 2 pending plus 7 new bytes gives 2 whole units, leaving 1 byte pending.
  var block = new byte[pendingByteCount + length];
  Array.Copy(pendingBytes, 0, block, 0, pendingByteCount);
  Array.Copy(bytes, index, block, pendingByteCount, length);
  return DecodeBlock(block, 0, block.Length, new char[block.Length / 2], 0);
 }


 public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
 {
  int charCount;
  // Bytes left over from the previous call are completed from the start of this buffer and decoded
  // first, so a code unit split across calls still decodes as a whole.
  if (pendingByteCount > 0)
  {
   // We have pending bytes.  Read the rest of the bytes.
   while (pendingByteCount < 4 && byteCount > 0)
   { // Fill in the rest of the bytes.
    pendingBytes[pendingByteCount] = bytes[byteIndex];
    byteIndex++;
    byteCount--;
    pendingByteCount++;
   }
   if (pendingByteCount < 4)
    return 0;
   charCount = DecodeBlock(pendingBytes, 0, 4, chars, charIndex);
   charIndex += charCount;
  }
  else
  {
   charCount = 0;
  }

  int tmpIndex;
  charCount += DecodeBlock(bytes, byteIndex, byteCount, chars, charIndex);
  // Bytes that do not fill a whole 4-byte unit are kept for the next call; for example 10 new
  // bytes with none pending leave 10 % 4 = 2.
  int leftOver = (pendingByteCount + byteCount) % 4;
  // byteCount becomes the end offset here, so tmpIndex points at the first trailing byte that
  // DecodeBlock did not consume.
  byteCount += byteIndex;
  tmpIndex = byteCount - leftOver;
  pendingByteCount = 0;

  // Copy the rest into the private data AND LEAVE IT OVER
  if (tmpIndex >= 0)
   for (; tmpIndex < byteCount; tmpIndex++)
   {
    pendingBytes[pendingByteCount] = bytes[tmpIndex];
    pendingByteCount++;
   }

  return charCount;
 }

 /// <summary>
 /// Writes the surrogate pair of a supplementary code point into two chars, at index and the one after.
 /// </summary>
 internal static void WriteSurrogatePair(uint codePoint, char[] chars, int index)
 {
  chars[index] = (char)(0xD7C0u + (codePoint >> 10));
  chars[index + 1] = (char)(0xDC00u | (codePoint & 0x3FFu));
 }
}

internal sealed class Utf32LittleEndianDecoder : Utf32DecoderBase
{
 internal override int DecodeBlock(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
 {
  byteCount += byteIndex;
  uint iChar;

  int tmpIndex = byteIndex;
  int tmpCharIndex = charIndex;
  // Only complete 4-byte units are read; a trailing partial unit is left for the caller to carry
  // over.
  while (tmpIndex + 3 < byteCount)
  {
   // Faster without function calls
   iChar = (uint)(((bytes[tmpIndex + 3]) << 24) | ((bytes[tmpIndex + 2]) << 16) | ((bytes[tmpIndex + 1]) << 8) | (bytes[tmpIndex]));

   // Values above 0x10FFFF are outside the Unicode range and cause an exception rather than being
   // written out.
   if (iChar > 0x10FFFF)
    throw new Exception("Characters without equivalent unicode code point " + iChar.ToString("X4") + ".");

   // check for surrogates
   if (iChar > 0xffff)
   {
    // A supplementary code point takes one extra output slot here, on top of the increment after
    // the branch.
    WriteSurrogatePair(iChar, chars, tmpCharIndex);
    tmpCharIndex++;
   }
   else
   {
    // A value in the surrogate range 0xD800–0xDFFF is not a scalar value in UTF-32 input and is
    // rejected.
    if (iChar >= 0xd800 && iChar <= 0xdfff)
     throw new Exception("Characters without equivalent unicode code point " + iChar.ToString("X4") + ".");

    chars[tmpCharIndex] = (char)iChar;
   }
   tmpCharIndex++;
   tmpIndex += 4;
  }
  return tmpCharIndex - charIndex;
 }
}

internal sealed class Utf32BigEndianDecoder : Utf32DecoderBase
{
 internal override int DecodeBlock(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
 {
  byteCount += byteIndex;
  uint iChar;

  int tmpIndex = byteIndex;
  int tmpCharIndex = charIndex;
  // Same loop as the little-endian decoder, except that the most significant byte comes first in
  // each 4-byte unit.
  while (tmpIndex + 3 < byteCount)
  {
   // Faster without function calls
   iChar = (uint)((bytes[tmpIndex] << 24) | ((bytes[tmpIndex + 1]) << 16) | ((bytes[tmpIndex + 2]) << 8) | (bytes[tmpIndex + 3]));

   if (iChar > 0x10FFFF)
    throw new Exception("Characters without equivalent unicode code point " + iChar.ToString("X4") + ".");

   // check for surrogates
   if (iChar > 0xffff)
   {
    WriteSurrogatePair(iChar, chars, tmpCharIndex);
    tmpCharIndex++;
   }
   else
   {
    if (iChar >= 0xd800 && iChar <= 0xdfff)
     throw new Exception("Characters without equivalent unicode code point " + iChar.ToString("X4") + ".");
    chars[tmpCharIndex] = (char)iChar;
   }
   tmpCharIndex++;
   tmpIndex += 4;
  }
  return tmpCharIndex - charIndex;
 }
}
