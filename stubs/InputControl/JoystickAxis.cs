// Stand-in for the input manager asset's JoystickAxis: one direction of a joystick axis. Only the
// first two axes (the stick's horizontal and vertical) that the game binds are here.
public enum JoystickAxis
{
	Axis1Positive,
	Axis1Negative,
	Axis2Positive,
	Axis2Negative
};
