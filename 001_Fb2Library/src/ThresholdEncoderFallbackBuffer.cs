using System;
using System.Text;

/// <summary>
/// Fallback buffer of <see cref="ThresholdEncoderFallback"/>: each character the encoding can't hold
/// becomes "?", until more of them than the fallback's threshold have come in one run; the next one
/// throws EncoderFallbackException.
/// </summary>
internal sealed class ThresholdEncoderFallbackBuffer : EncoderFallbackBuffer
{
	private readonly ThresholdEncoderFallback _fallback;
	private Int64 _count;
	private Int32 _remaining;

	public ThresholdEncoderFallbackBuffer(ThresholdEncoderFallback fallback)
	{
		_fallback = fallback;
	}

	public override Int32 Remaining
	{
		get { return _remaining; }
	}

	public override Boolean Fallback(Char charUnknown, Int32 index)
	{
		return Replace(charUnknown, index);
	}

	public override Boolean Fallback(Char charUnknownHigh, Char charUnknownLow, Int32 index)
	{
		return Replace(charUnknownHigh, index);
	}

	public override Char GetNextChar()
	{
		if (_remaining == 0) return '\0';
		_remaining--;
		return '?';
	}

	public override Boolean MovePrevious()
	{
		if (_remaining != 0) return false;
		_remaining = 1;
		return true;
	}

	public override void Reset()
	{
		_remaining = 0;
	}

	private Boolean Replace(Char charUnknown, Int32 index)
	{
		if (++_count > _fallback.Threshold)
			throw new EncoderFallbackException(String.Format("Character U+{0:X4} at index {1} can't be encoded.", (Int32)charUnknown, index));
		_remaining = 1;
		return true;
	}
}
