/// <summary>
/// Pairs a percent fixed at construction with a PWM value that starts at zero.
/// </summary>
internal class DimmerState
{
	private readonly byte mPercent;

	private ushort mPwmValue;

	internal byte Percent
	{
		get
		{
			return mPercent;
		}
	}

	internal ushort PwmValue
	{
		get
		{
			return mPwmValue;
		}
		set
		{
			mPwmValue = value;
		}
	}

	internal DimmerState(byte percent)
	{
		mPercent = percent;
	}
}
