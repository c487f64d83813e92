/// <summary>
/// Small contracts for unloading config, exposing an id and initializing play data.
/// </summary>
public interface IConfig
{
	void Unload();
}

public interface IIDHolder
{
	int Id { get; }
}

public interface IPlayData
{
	void Initialize();
}
