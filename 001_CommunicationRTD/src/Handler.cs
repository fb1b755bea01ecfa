/// <summary>
/// A per-frame step with no arguments: the effects and cut-ins swap it to change what Update runs.
/// </summary>
public delegate void Handler();
