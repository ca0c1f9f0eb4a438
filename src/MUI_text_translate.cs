/*
 * Replaces the attached TextMesh's text with its Trl.Get translation, keeping the untranslated
 * source so that repeated Translate calls start from it, then sends TextChanged to that object's
 * scripts.
 */
using UnityEngine;

[System.Serializable()]
public class MUI_text_translate : MonoBehaviour
{
	private string oryginalText;
	
	public MUI_text_translate()
	{
		oryginalText = string.Empty;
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
		
		// An empty source counts as not yet captured, so it is read again from the mesh on each
		// call.
		if (oryginalText == string.Empty)
			oryginalText = textMesh.text;
		
		textMesh.text = Trl.Get(oryginalText);
	
		textMesh.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void  TranslateFromStart()
	{
		var textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		
		// Overwrites the stored source with the mesh's current text, so text assigned after Start
		// is translated.
		oryginalText = textMesh.text;
		
		Translate();
	}
}
