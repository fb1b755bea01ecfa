/*
 * Opens a four-button test dialog on mouse press, then waits until a button result is set before
 * allowing another.
 */
using UnityEngine;

public class BelvarexTest : MonoBehaviour {
	Dialog	dlg;
	int		mode;

	// Update is called once per frame
	void Update () {
		switch(mode){
		case 0:
		{
			if (Input.GetMouseButton(0)){
				dlg = Dialog.Open(DlgType.Button4, "MES1", "MES2", "MES3",
					"BTN1", "BTN2", "BTN3", "BTN4",
					true);
				++mode;
			}
			break;
		}

		case 1:
		{
			DlgButton ret;
			ret = dlg.button;
			// Zero is treated as no choice made yet.
			if (ret != 0){
				mode = 0;
			}
			break;
		}
		case 2:{
			break;
		}
		case 3:{
			break;
		}
		case 4:{
			break;
		}
		case 5:{
			break;
		}
		}

	}
}
