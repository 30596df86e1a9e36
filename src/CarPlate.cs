/*
 * Writes plate text into the TextMesh that PlateText must already reference.
 */
using UnityEngine;

public class CarPlate : MonoBehaviour
{
	public TextMesh PlateText;

	public void SetPlateText(string _text)
	{
		PlateText.text = _text;
	}
}
