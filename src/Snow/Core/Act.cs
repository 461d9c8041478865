namespace Snow.Core
{
	/// <summary>
	/// The delegate type of every event in Snow and the game.
	/// </summary>
	public delegate void Act();

	public delegate void Act<T>( T arg );
}
