/*
 * Hides itself when the rating is zero; otherwise shows only the one star object whose index is
 * the rating minus one.
 */
using UnityEngine;

public class UIDungenMiniStars : MonoBehaviour
{
    public GameObject[] Stars;

    public void SetStars (int star)
    {
        if (star == 0)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0, imax = Stars.Length; i < imax; i++)
            {
                Stars[i].SetActive(star - 1 == i);
            }
            this.gameObject.SetActive(true);
        }
    }
}
