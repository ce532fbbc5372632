/*
 * Holds text paragraphs with their languages and caches the object's TextMesh on Start.
 */
using UnityEngine;
public class MenuText : MonoBehaviour
{
    public string[] paragraph;
    public TextLanguage[] language;
    [HideInInspector]
    public TextMesh textMesh;
    void Start()
    {
        textMesh = GetComponent<TextMesh>();
    }
}
