/*
 * Fills the level select screen from saved ranks. For levels 1 to 5 it reads "postN" (default 4)
 * and shows RANK n for ranks 1 to 3, otherwise UNRANKED. It shows three stars for rank 1, two for
 * rank 2, one for rank 3 and none otherwise.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class LevelStars : MonoBehaviour {
	public GameObject[] stars1,stars2,stars3,stars4,stars5;
	public GUIText[] post;
	ArrayList arr;

	void Start () {
				arr = new ArrayList (new GameObject[][]{stars1,stars2,stars3,stars4,stars5});
				int tmpI;
				for (int i=1; i<=5; i++) {
						tmpI = PlayerPrefs.GetInt ("post" + i.ToString (), 4);
						if (tmpI <= 3)
								post [i - 1].text = "RANK "+tmpI.ToString ();
						else
								post [i - 1].text = "UNRANKED";
						(arr [i - 1] as GameObject[])[0].SetActive (tmpI <= 1);
						(arr [i - 1] as GameObject[])[1].SetActive (tmpI <= 2);
						(arr [i - 1] as GameObject[])[2].SetActive (tmpI <= 3);
				}

		}

}
