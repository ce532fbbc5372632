// Stand-in for the input manager asset's Axis: a named axis made of two buttons, -1 when only the
// negative one is held, 1 when only the positive one is, and the joystick's own value in between. It
// has no sensitivity, gravity or snapping: the value follows the inputs at once.
public class Axis
{
	public string name;
	public KeyMapping negative;
	public KeyMapping positive;

	public Axis(string name, KeyMapping negative, KeyMapping positive)
	{
		this.name = name;
		this.negative = negative;
		this.positive = positive;
	}

	public float getValue(bool exactKeyModifiers)
	{
		return positive.getInput(exactKeyModifiers) - negative.getInput(exactKeyModifiers);
	}
}
