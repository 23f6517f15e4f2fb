using UnityEngine;
using System.Collections.Generic;
using System;

public class Publicity : MonoBehaviour {
	
	public static Publicity manager = null;

	public enum TYPE {around, banner};
	public TYPE type;
	[Serializable]
	public class SIZE
	{
		public float relSize;	// ratio/hauteur
		public int minPix;
		public int maxPix;
	}
	public SIZE size;
	//delay before the first display
	public float delayDuration;
	//duration of display
	public float showDuration;
	//duration of hiding
	public float hideDuration;
	
	public Material materialPub;
	private Material newMatPub;		//nouveau material de sorte a ce que chaque medailleho/pub ait son material propre

	public float pixSizeRatio;			//defini le ratio taille d'un pixel assset/pixel screen pour le cadre autour du jeu et le repetteur

	public Texture2D texturePub;
	
	public bool repeatBanner;
	public bool scrollBanner;
	public float scrollSpeed;
	public bool clickableBanner;
	public string url;
	
	[HideInInspector]
	public Camera cameraPub;
	[HideInInspector]
	public float logicalBandHeight;
	private float currentBandWidth;
	private float targetBandWidth;
	//largeur courant de la bande en pixels, -1 = invalid value on demande
	private int bandWidth = -1;
	//the banners (children), each compounded of a MeshRenderer and a MeshFilter
	private List<CreateQuadMesh> banners = new List<CreateQuadMesh>();
	
	public Rect GameCameraPixelRect()
	{
		int intCurrentWidth = (int)currentBandWidth;
		//bandWidth is set in Start
		if(bandWidth > 0)
		{
			switch(type)
			{
			case TYPE.around : 
				return new Rect(intCurrentWidth, intCurrentWidth, Screen.width-2*intCurrentWidth, Screen.height-2*intCurrentWidth);
			case TYPE.banner : 
				return new Rect(0,0, Screen.width, Screen.height-intCurrentWidth);
			}
		}
		return new Rect(0,0, Screen.width, Screen.height);
	}
	
	void DestroyPublicity()
	{
		Destroy(gameObject);
	}
	
	
	// Use this for initialization
	void Awake () 
	{
		if(manager)
		{
			Destroy(manager.gameObject);			
		}
		manager = this;
		bandWidth = -1;
		currentBandWidth = 0.0f;
		targetBandWidth = 0.0f;
	}
	
	// Use this for initialization
	void Start ()
	{
		//creation des bandeaux autour du level
		bandWidth = Mathf.Clamp((int)(size.relSize*(float)Screen.height), size.minPix, size.maxPix);
		cameraPub = GameObject.Find("CameraPub").GetComponent<Camera>();

		logicalBandHeight = 2.0f*bandWidth/(float)Screen.height*(cameraPub.orthographicSize);

		foreach(Transform go in transform)
		{
			banners.Add(go.GetComponent<CreateQuadMesh>());
		}
		foreach(CreateQuadMesh cqm in banners)
		{
			cqm.start();
		}	
		
		//adaptation du scale dans le texture mapping en fonction de la taille de l'asset du medailleho/pub
		float logicalPixSize = logicalBandHeight*pixSizeRatio;

		newMatPub = new Material(materialPub);
		newMatPub.mainTexture = texturePub;
		newMatPub.name = "NewMatPub";
		MeshRenderer[] padRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer padRenderer in padRenderers)
		{
			padRenderer.material = newMatPub;
		}
		//calcul de la scale du texture mapping
		if(repeatBanner)
		{
			newMatPub.mainTextureScale = new Vector2(2.0f*cameraPub.orthographicSize*cameraPub.aspect/logicalPixSize, 1.0f);
		}
		else
		{
			newMatPub.mainTextureScale = new Vector2(1.0f, 1.0f);
		}
		Invoke("ShowPublicity", delayDuration);
	}
	
	void ShowPublicity()
	{
		targetBandWidth = bandWidth;
		Invoke("HidePublicity", showDuration);
	}
	
	void HidePublicity()
	{
		targetBandWidth = 0.0f;
		Invoke("ShowPublicity", hideDuration);
	}
	
	// Update is called once per frame
	void Update ()
	{
		//tween du bandeau taille largeur bandeau, source currentBandWidth, target targetBandWidth
		currentBandWidth = Mathf.Lerp(currentBandWidth, Mathf.Max(targetBandWidth, 0.0f), Time.deltaTime * 2.0f);
		//courant dans [0 bandWidth]
		currentBandWidth = Mathf.Clamp(currentBandWidth, 0, bandWidth);
		
		//edit main texture offset pour deroulement
		if(scrollBanner)
			newMatPub.mainTextureOffset += new Vector2(Time.deltaTime * scrollSpeed, 0.0f);
		
		//click on ad, only where a band is shown (outside the game view)
		if(clickableBanner && Input.GetMouseButtonUp(0) && !GameCameraPixelRect().Contains(Input.mousePosition))
		{
			Ray ray = new Ray(cameraPub.transform.position, cameraPub.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10.0f)) - cameraPub.transform.position);
			foreach(CreateQuadMesh cqm in banners)
			{
				RaycastHit hit;
				if(cqm.collider.Raycast(ray, out hit, Mathf.Infinity) && !String.IsNullOrEmpty(url))
				{
					Debug.Log("HIT");
					Application.OpenURL(url);
					break;
				}
			}
		}
	}
}
