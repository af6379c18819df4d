/*
 * Switches which of three characters is shown for each poster dialog line, then shows the line
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PosterLvl11: PosterDialog
{

	public GameObject mushroom;
	public GameObject snail;
	public GameObject professor;

	public override void ShowDialogLine(int index)
	{
		// Indexes not listed here, such as 1, keep the characters set by an earlier line.
		switch(index)
		{
			case 0:
				snail.SetActive(true);
				professor.SetActive(false);
				mushroom.SetActive(false);
				break;
			case 2:
				mushroom.SetActive(true);
				break;
			case 3:
				mushroom.SetActive(false);
				snail.SetActive(false);
				professor.SetActive(true);
				break;
			case 4:
				snail.SetActive(true);
				professor.SetActive(false);
				break;
		}
		base.ShowDialogLine(index);
	}
}
