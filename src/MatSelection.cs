/*
 * Builds a grid of matcap buttons, first from textures under the Resources folder "Matcaps" and
 * then from AssetsLoader.matcapsLoaded, and applies the chosen one to the current sculpt object.
 * Each button's listener calls selectMat with its own index and then Save_Load.setSave(false).
 * selectMat updates the preview, the object's "_MatCap" texture and its stored matIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatSelection : MonoBehaviour
{
	public ObjectsManager ObjectsManager;
	public mat[] mats;
	public GameObject container;
	public GameObject customBtn;
	public RawImage matDisplay;

	public List<Button> matsBtns;
	public int selectedMatIndex;

	public myToggle flatShadedToggle;

	public GameObject matsMenu;



	[System.Serializable]
	public class mat
	{
		public Texture2D sprite;
	}



	void Start ()
	{
		setUpMats();
	}



	void setUpMats()
	{
		Object[] TempMatcapsResources = Resources.LoadAll("Matcaps/");
		Texture2D[] matcapsResources = new Texture2D[TempMatcapsResources.Length];
		// CopyTo into a Texture2D array requires every asset in that folder to be a Texture2D.
		TempMatcapsResources.CopyTo(matcapsResources, 0);

		List<Texture2D> LoadedMatcaps = AssetsLoader.matcapsLoaded; 

		mats = new mat[ (matcapsResources.Length + LoadedMatcaps.Count) ];

		GameObject panel = container.transform.GetChild(0).gameObject;
		panel.SetActive(false);

		int count = matcapsResources.Length;
		for(int i=0,total = LoadedMatcaps.Count;i<count + total;i++)
		{
			GameObject pan = Instantiate(panel);
			pan.SetActive(true);
			pan.transform.SetParent(container.transform, false);

			// Closures share the loop variable i, so without this copy every button would select
			// the final index.
			int idx = i;// set our index value every iteration

			mats[i] = new mat();
			// With 8 built-in and 3 loaded textures, i 0 to 7 take built-ins and i 8 to 10 take
			// loaded 0 to 2.
			mats[i].sprite = (i < count) ? matcapsResources[i] : LoadedMatcaps[i - count];

			pan.transform.GetChild(0).gameObject.GetComponent<RawImage>().texture = mats[i].sprite;

			pan.transform.GetChild(0).gameObject.GetComponent<Button>().onClick.AddListener(
			delegate 
			{
				selectMat(idx);
				Save_Load.setSave(false);
			}
			);

			matsBtns.Add(pan.transform.GetChild(0).gameObject.GetComponent<Button>());

		}

		customBtn.SetActive(LoadedMatcaps.Count > 0);
		// Child 0 is the hidden template, so built-ins sit at 1 to count and the button lands
		// right after them.
		customBtn.transform.SetSiblingIndex(count + 1);

		if(LoadedMatcaps.Count > 0)
		{
			// With count 10, two spacers go in at index 11 and push the button to 13, then three
			// more go in at 14, after it.
			for(int i=0; i < (count % 4); i++)
			{
				GameObject sap = new GameObject("sap", typeof(RectTransform));
				sap.transform.SetParent(container.transform, false);
				sap.transform.SetSiblingIndex(count + 1 );
			}
			for(int i=0; i < 3; i++)
			{
				GameObject sap = new GameObject("sap", typeof(RectTransform));
				sap.transform.SetParent(container.transform, false);
				sap.transform.SetSiblingIndex(count + 2 + (count % 4));
			}
		}

		ObjectsMethodes.refrech(container.transform.parent.gameObject);

		selectMat(0);
	}



	public void selectMat(int index)
	{
		selectedMatIndex = index;

		for(int i=0;i<matsBtns.Count;i++)
		{
			if(i == index)
			{
				matDisplay.texture = mats[i].sprite;

				// Without a current object, only the preview changes.
				if(ObjectsManager.currentSculpter != null && ObjectsManager.currentSculpterIndex > -1)
				{
					var item = ObjectsManager.objects[ObjectsManager.currentSculpterIndex];
					item.go.GetComponent<MeshRenderer>().material.SetTexture("_MatCap", mats[i].sprite);
					item.matIndex = i;
				}
			
			}
		}
	}



	public void SetCurrentMat(int index)
	{
		// Updates only the preview and closes the menu; no object's material changes.
		matDisplay.texture = mats[index].sprite;
		matsMenu.SetActive(false);
	}



	public void ShowMatsMenu(bool show)
	{
		if(ObjectsManager.currentSculpter != null)
			flatShadedToggle.set( ObjectsManager.objects[ObjectsManager.currentSculpterIndex].flatShaded, false );
		
		matsMenu.SetActive(matsMenu.activeInHierarchy == false);

	}
}
