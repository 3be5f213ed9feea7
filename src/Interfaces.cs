/// <summary>
/// Contracts for loading, saving, and running an action that Interrupt can stop.
/// </summary>
public interface ILoad
{
    void Load();
}

public interface ISave
{
    void Save();
}

public interface IActionExecutable
{
    void Execute();

    void Interrupt();
}
