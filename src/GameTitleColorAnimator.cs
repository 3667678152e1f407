/*
 * Highlights the title text one visible letter at a time. Awake caches the Text component and its
 * original string, turns the serialized color into a hex code, and starts a coroutine. After 2.5
 * seconds, the coroutine rewrites the text every 0.075 seconds with a single character wrapped in
 * a rich-text color tag, skipping spaces and anything inside angle-bracket tags. At the end it
 * restores the original string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTitleColorAnimator : MonoBehaviour
{
    [SerializeField]
    private Color colorAnimated; 

    private Text gameTitleText; 
    private string gameTitleString; 
    private string colorAnimatedHex; 

    private void Awake()
    {
        gameTitleText = GetComponent<Text>(); 
        gameTitleString = gameTitleText.text; 
        colorAnimatedHex = ColorToHex((Color32)colorAnimated); 
        StartCoroutine(GameTitleColorAnimationCo()); 
    }

    IEnumerator GameTitleColorAnimationCo()
    {
        yield return new WaitForSeconds(2.5f); 

        int length = gameTitleString.Length; 
        bool ignore = false; 

        for (int i=0; i<length; i++)
        {
            char highlightedLetter = gameTitleString[i]; 

            // Everything from '<' through '>' is existing markup and is never wrapped; the '>'
            // itself is skipped by the continue so the flag clears without highlighting it.
            if (highlightedLetter == '<')
            {
                ignore = true; 
            }
            else if (highlightedLetter == '>')
            {
                ignore = false; 
                continue; 
            }

            if (highlightedLetter == ' ' || ignore)
            {
                continue;
            }

            gameTitleText.text = (i > 0 ? gameTitleString.Substring(0, i) : String.Empty) +
                                "<color=" + colorAnimatedHex + ">" +
                                gameTitleString[i] +
                                "</color>" +
                                (i < length - 1 ? gameTitleString.Substring(i + 1, length - i - 1) : String.Empty);

            yield return new WaitForSeconds(0.075f); 
        }

        gameTitleText.text = gameTitleString; 
    }

    /// <summary>
    /// Alpha is dropped and each channel becomes two uppercase hex digits, so (255, 128, 0) gives
    /// "#FF8000".
    /// </summary>
    string ColorToHex(Color32 color)
    {
        return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
}
