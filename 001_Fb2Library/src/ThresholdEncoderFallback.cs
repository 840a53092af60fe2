/*
 * Encoder fallback that stores a threshold and, for each fallback buffer requested, creates a
 * ThresholdEncoderFallbackBuffer bound to this instance.
 */
using System;
using System.Text;

internal sealed class ThresholdEncoderFallback : EncoderFallback
{

	private readonly Int64 _threshold;

	#region Constructors

	public ThresholdEncoderFallback(Int64 threshold)
	{
		_threshold = threshold;
	}

	#endregion

	#region Properties

	public Int64 Threshold
	{
		get { return _threshold; }
	}

	public override Int32 MaxCharCount
	{
		get { return 9; }
	}

	#endregion

	#region Methods

	public override EncoderFallbackBuffer CreateFallbackBuffer()
	{
		return new ThresholdEncoderFallbackBuffer(this);
	}

	#endregion
}
