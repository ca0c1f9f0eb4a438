/*
 * Translates the attached TextMesh through Trl.GetFormat with param, keeping the source text so
 * that later calls re-format from it, then sends TextChanged.
 */
using UnityEngine;

[System.Serializable()]
public class TranslateFormat : MonoBehaviour
{
	/// <summary>
	/// Passed to Trl.GetFormat as the format argument; a new value applies on the next Translate
	/// call.
	/// </summary>
	public string param = "";
	private string oryginalText;

	public TranslateFormat()
	{
		oryginalText = "";
	}
	
	public virtual void  Start()
	{
		Translate();		
	}
	
	public virtual void  Translate()
	{
		var textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		
		if (textMesh == null)
			return;
		
		if (oryginalText == string.Empty)
			oryginalText = textMesh.text;
		
		textMesh.text = Trl.GetFormat(oryginalText, param);
		
		textMesh.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void  TranslateFromStart()
	{
		var textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		
		// Takes the current text as the new source before re-translating.
		oryginalText = textMesh.text;
		
		Translate();
	}
}
