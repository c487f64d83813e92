/// <summary>
/// Signature for a script command: it receives the parsed arguments, the running interpreter and an
/// extra object, and returns a bool.
/// </summary>
public delegate bool CmdFunc(CValue[] _args, ScriptInterpreter _owner, object _generic);
