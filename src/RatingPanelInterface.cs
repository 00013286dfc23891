/*
 * Shows a rating as a sprite and a translated label, both picked by index from the ratings array.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Rating
{
	public Sprite ratingSprite;
	public string ratingLocalizationPath;
}

public class RatingPanelInterface : MonoBehaviour
{
    public Image ratingImage;
    public TMP_Text ratingText;
    public Rating[] ratings;

    public void UpdateInterface(int rating_index)
    {
	    // An index past the end of the array logs an error and leaves the panel unchanged.
	    if (rating_index >= ratings.Length)
	    {
		    Debug.LogError($"Rating entry missing.", this);
		    return;
	    }

	    // The image is optional; the text is always set.
	    if (ratingImage)
	    {
		    ratingImage.sprite = ratings[rating_index].ratingSprite;
	    }

	    ratingText.text = LocalizationManager.GetTranslation(ratings[rating_index].ratingLocalizationPath);
    }
}
