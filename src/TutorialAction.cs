/// <summary>
/// A tutorial hook of a scene object: it gets the name of the step being run and returns true when
/// it handled that step itself (see BaseSceneObject.TutorialEvent).
/// </summary>
public delegate bool TutorialAction(string methodName);
