/// <summary>
/// Keeps a brightness percent, fixed at construction, together with five blocks of signed 16-bit
/// values. The constructor gives each block 13 zeroed entries. The setters can later swap any block
/// for another array of any length.
/// </summary>
internal class CodedLightBuffer
{
	private readonly byte mPercent;

	private short[] mFirstBlock;

	private short[] mSecondBlock;

	private short[] mThirdBlock;

	private short[] mFourthBlock;

	private short[] mFifthBlock;

	internal byte Percent
	{
		get
		{
			return mPercent;
		}
	}

	internal short[] FirstBlock
	{
		get
		{
			return mFirstBlock;
		}
		set
		{
			mFirstBlock = value;
		}
	}

	internal short[] SecondBlock
	{
		get
		{
			return mSecondBlock;
		}
		set
		{
			mSecondBlock = value;
		}
	}

	internal short[] ThirdBlock
	{
		get
		{
			return mThirdBlock;
		}
		set
		{
			mThirdBlock = value;
		}
	}

	internal short[] FourthBlock
	{
		get
		{
			return mFourthBlock;
		}
		set
		{
			mFourthBlock = value;
		}
	}

	internal short[] FifthBlock
	{
		get
		{
			return mFifthBlock;
		}
		set
		{
			mFifthBlock = value;
		}
	}

	internal CodedLightBuffer(byte percent)
	{
		mPercent = percent;
		// Each block starts as its own 13-element array with every entry zero, so callers can
		// index 0 to 12 before assigning anything.
		FirstBlock = new short[13];
		SecondBlock = new short[13];
		ThirdBlock = new short[13];
		FourthBlock = new short[13];
		FifthBlock = new short[13];
	}
}
