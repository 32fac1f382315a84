/// <summary>
/// Long-press recognizer with a caller-set minimum duration and a fixed 0.35 movement threshold.
/// </summary>
public class CustomLongPressGestureRecognizer : DigitalRubyShared.LongPressGestureRecognizer
{
	public CustomLongPressGestureRecognizer(float time)
	{
		MinimumDurationSeconds = time;
		ThresholdUnits = 0.35f;
	}
}
