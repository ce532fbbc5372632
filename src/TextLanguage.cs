using System;

/// <summary>
/// A per-language entry of MenuText.language. Nothing in the game reads one yet.
/// </summary>
[Serializable]
public class TextLanguage {
}
