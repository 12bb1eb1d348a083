/// <summary>
/// Predicate that takes a jelly controller and an adjacent one and returns a bool.
/// </summary>
public delegate bool JellyConnectionDelegate(JellyController jellyController, JellyController adjacentController);
