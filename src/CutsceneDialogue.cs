using UnityEngine;

/// <summary>
/// A speech holder that CutsceneManager.CreateDialogue places at an actor's anchor.
/// </summary>
public class CutsceneDialogue : MonoBehaviour
{
}
