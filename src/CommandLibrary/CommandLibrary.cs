namespace CommandLibrary
{
	using System.Collections;
	using System.Collections.Generic;
	
	/// <summary>
	/// This delegate represents individual commands that can be issued for as long
	/// as the app runs and changes each frame using a deltaTime value that represents
	/// how much time is changing each frame since the last run update call.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this commands finishes during this update loop run;
	/// otherwise, <c>false</c>.
	/// </returns>
	public delegate bool CommandDelegate(ref double deltaTime);

	/// <summary>
	/// This delegate is to run actions that will take zero time to execute.  Things
	/// like an instance method call, or a public constructor, or any other command that
	/// calling a single line of code but does not remain active like an update.
	/// </summary>
	public delegate void CommandDo();

	/// <summary>
	/// This delegate represents a command that runs for a fixed amount of time, as determined
	/// by command repeat input, and uses the total amount of time passed and the total time
	/// of the event to update the result of its behavior.
	/// </summary>
	/// <param name='t'>
	/// This represents a normalized time that ranges from 0.0 to 1.0 representing 
	/// how far this command is through its totals duration time.
	/// </param>
	public delegate void CommandDuration(double t);

	/// <summary>
	/// This delegate translates a timeline as defined by the range 0.0 to 1.0 and
	/// changes it according to how a particular command is meant to act by easing
	/// in slowly, or easing out quickly, or slowing in the middle, or any combination,
	/// or inverse of the before values.
	/// </summary>
	/// <returns>
	/// This translated timeline that represents a timeline value with the same
	/// duration as the input time line, however the interval progression is nowhere 
	/// near the same.
	/// </returns>
	/// <param name='t'>
	/// This represents a normalized time that ranges from 0.0 to 1.0 representing 
	/// how far this command is through its totals duration time.
	/// </param>
	public delegate double CommandEase(double t);

	/// <summary>
	/// This is a delegate that defines commands that run until some condition is met.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the command was successful; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='elapsedTime'>
	/// This elapsed time is the amount of time the command has been active.
	/// </param>
	public delegate bool CommandWhile(double elapsedTime);

	/// <summary>
	/// This command checks an underlying property until it matches a particular condition.
	/// </summary>
	/// <returns>
	/// <c>true</c> if condition was successful; otherwise, <c>false</c>.
	/// </returns>
	public delegate bool CommandCondition();

	/// <summary>
	/// This delegate produces a sequence of commands to be run one after another.
	/// </summary>
	public delegate IEnumerator<CommandDelegate> CommandCoroutine();

	/// <summary>
	/// This interface is applied to a class that performs an interpolation
	/// over some kind of period to determine an intermediate value.  The implementor
	/// of this interface could interpolate over just about anything, but this is meant
	/// to interpolate over values that can be linearly combined such as floats, doubles,
	/// ints, decimals, vectors, colors, etc.
	///
	/// T is a type that has relatively straightforward and deterministic conversions or
	/// vector type computation for interpolation calculations. Ostensibly, you would
	/// want to have T be a kind of mathematical structure like a float, double, decimal,
	/// or int, however, vector class, matrix class, and unit quaternion rotations, etc,
	/// could also be interpolated over, as could a color struct or something else.
	/// </summary>
	public interface IInterpolator<T>
	{
		/// <summary>
		/// t is normalized progress: 0 maps to startValue and 1 to endValue. For a linear float,
		/// start 2, end 10 and t 0.25 give 4. T should combine linearly so midpoints are
		/// meaningful.
		/// </summary>
		T Interpolate(T startValue, T endValue, double t);
	}
	
	/// <summary>
	/// The value-holding object implements this itself, unlike IInterpolator, which is a helper for
	/// a type. It can report its own current value and also blend two values.
	/// </summary>
	public interface IInterpolatable<T>
	{
		/// <summary>
		/// Returns the current value held by the implementor. Nothing in this interface sets it, so
		/// changes come from elsewhere.
		/// </summary>
		T GetValue();
		/// <summary>
		/// Same contract as IInterpolator.Interpolate. For a linear int, start 0, end 100 and t 0.5
		/// give 50. At t 0 the result is startValue and at t 1 endValue.
		/// </summary>
		T Interpolate(T startValue, T endValue, double t);
	}
}
