/*
 * Builds the run's door sequence and places each door as it spawns. The sequence comes from XML
 * door patterns plus a difficulty file that lists pattern numbers one per line. It is a flat list:
 * sixty TYPE.none entries, then one pattern per difficulty entry, each followed by a shrinking run
 * of TYPE.none gaps. nextDoorType moves a wrapping cursor through that list, and the current-entry
 * properties read back the same slot. NextFreeDoor must therefore be called before PositionDoor so
 * both see one entry. start() must run before any door is requested, and Init rewinds the cursor
 * so a new run replays the list from the top.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoorsPattern : MonoBehaviour
{
	public TextAsset []xmlDoorsPatterns = null;
	public TextAsset doorsPatternsDifficultyFile = null;
	public GameObject  porteContoursPrefab = null;
	
	private GameObject currDoor = null;
    public static DoorsPattern manager = null;
	
	public enum TYPE{ none, fermee, troisquart, demi, quart, quatreColors }
	
	[System.Serializable]
	public class DOOR
	{
		public TYPE type = TYPE.none;
		public float angle = 0;
		public bool relativeToPrevious = false;
	
		public	DOOR( TYPE type, float angle, bool relativeToPrevious )
		{
			this.type = type;
			this.angle = angle;
			this.relativeToPrevious = relativeToPrevious;
		}
		
		public DOOR( DOOR door )
		{
			this.type = door.type;
			this.angle = door.angle;
			this.relativeToPrevious = door.relativeToPrevious;
		}
	}
	
	[System.Serializable]
	public class DOORPATTERN
	{
		public string name = string.Empty;
		public List<DOOR> doors = new List<DOOR>(); 
	}
	
	private List<DOORPATTERN> predefinedPatterns = new List<DOORPATTERN>();
	

	/// <summary>
	/// Target length of the sequence; the loop stops at the first whole pattern that reaches or
	/// passes it.
	/// </summary>
	public int nMaxDoors;
	public int nMaxSgmtsBtw2Patterns;
	public int nMinSgmtsBtw2Patterns;
	/// <summary>
	/// Gap shrink per door already placed.
	/// </summary>
	public float nSgmtsBtw2PatternsDecRate;
	public float diffBaseIndexIncRate;
	public float diffIndexRangeincRate;
	public int diffMaxIndexRange;
	private List<int> doorsPatternsDiffIndex = new List<int>();
	private List<DOOR> doors = new List<DOOR>();
	/// <summary>
	/// Starts at -1 so the first nextDoorType read lands on entry 0.
	/// </summary>
	private int indexDoor = -1;
	
	
	public GameObject NextFreeDoor( GameObject currDoor )
	{
		// Stored so PositionDoor can orient the new door against this previous one.
		this.currDoor = currDoor;
		return ObjectRecyclerManagement.manager.nextFreeDoor( nextDoorType );
	}
	
	
	public GameObject Next4ColorsDoor{
		get{
			return ObjectRecyclerManagement.manager.nextFreeDoor(TYPE.quatreColors);
		}
	}
	public void PositionDoor( GameObject door )
	{
		if( currDoor == null || door == null ) return;
		
		// Read before rotating; it is the pattern angle of the entry nextDoorType just selected.
		float preAngle = currAngle;
		
		if( currRelToPrevious == false){
			// Non-relative doors get a random roll about their own right axis.
			door.transform.RotateAround( door.transform.position, door.transform.right, Random.value * 360);
		}else{
				// Plane through the previous door with its right axis as normal; the door's
				// position and a point one unit along its forward are both projected onto it along
				// -right.
				UnityEngine.Plane p = new UnityEngine.Plane( currDoor.transform.right,currDoor.transform.position  );
				UnityEngine.Ray ray1,ray2;
				ray1 = new UnityEngine.Ray(door.transform.position, -currDoor.transform.right);
				ray2 = new UnityEngine.Ray(door.transform.position + door.transform.forward, -currDoor.transform.right);
				float r1, r2;
				p.Raycast(ray1, out r1);
				p.Raycast(ray2, out r2);
				Vector3 p1 = ray1.GetPoint(r1);
				Vector3 p2 = ray2.GetPoint(r2);
				// The door's forward direction expressed in the previous door's plane.
				Vector3 dir2P = (p2-p1).normalized;
				
				// The sign comes from which way the cross product points along the previous door's
				// right axis, so alpha becomes a signed angle.
				float u = Mathf.Sign( Vector3.Dot( Vector3.Cross(currDoor.transform.forward, dir2P), currDoor.transform.right ) );
				// Clamped because rounding can push the dot product of unit vectors just past ±1,
				// where Acos returns NaN.
				float alpha = Mathf.Acos( Mathf.Clamp( Vector3.Dot(currDoor.transform.forward,dir2P), -1, 1 )) * u;
				// Cancels the measured offset and applies the pattern angle in degrees, e.g.
				// preAngle 90 and alpha π/6 (30°) give a 60° turn.
				float corrAngle = preAngle + -alpha/Mathf.PI*180;
				
				
				door.transform.RotateAround( door.transform.position, door.transform.right, corrAngle);
		}
	}
	
	/// <summary>
	/// All three current-entry properties index with indexDoor, so they are only valid after
	/// nextDoorType has advanced it from -1.
	/// </summary>
	public float currAngle{
		get{
			return doors[indexDoor].angle;
		}
	}
	
	public bool currRelToPrevious{
		get{
			return doors[indexDoor].relativeToPrevious;
		}
	}
	
	public TYPE currDoorType{
		get{
			return doors[indexDoor].type;
		}
	}
	
	public TYPE nextDoorType
	{
		get{
			// Wraps past the end, e.g. with 200 entries index 199 becomes 0, so the sequence
			// repeats.
			indexDoor = (indexDoor + 1) % doors.Count;
			return doors[indexDoor].type;
		}
	}
	
	
	void Awake()
	{
		// Only the first instance becomes the shared manager.
		if( !manager ) manager = this;
	}
	
	void ReadXmlDoorsPatterns()
	{
		string[] linesDoorPatterns = doorsPatternsDifficultyFile.text.Trim().Split('\n');
		// Every line must parse as an integer or int.Parse throws; the values are 1-based pattern
		// numbers.
		foreach( string l in linesDoorPatterns ) doorsPatternsDiffIndex.Add( int.Parse(l) );
		
		
		// One pattern per text asset, in array order; that order is what the difficulty numbers
		// refer to.
		for( int n=0; n<xmlDoorsPatterns.Length;n++ )
		{
			TinyXmlParser.XmlDocument doc = new TinyXmlParser.XmlDocument();
			doc.LoadXml( xmlDoorsPatterns[n].text );
			
			TinyXmlParser.XmlNode subTree = doc.FirstChild;
			DOORPATTERN doorPattern = new DOORPATTERN();
			doorPattern.name = xmlDoorsPatterns[n].name;
			
			// Each child of the root node is one door: type is cast to TYPE by its number, and
			// relative counts as true only when it equals 1.
			for( int i = 0; i < subTree.ChildNodes.Count; ++i )
			{
				TinyXmlParser.XmlNode element = subTree.ChildNodes[i];
				doorPattern.doors.Add( new DOOR(
												(TYPE)(int.Parse(element.Attributes["type"])),
												float.Parse(element.Attributes["angle"], System.Globalization.CultureInfo.InvariantCulture),
												int.Parse(element.Attributes["relative"]) == 1 ));
			}
			
			predefinedPatterns.Add( doorPattern );

		}
	}

	public void Init()
	{
		indexDoor = -1;
	}
	
	public void start()
	{
		ReadXmlDoorsPatterns();
		
		// Sixty TYPE.none entries open every run before the first pattern.
		for( int n = 0; n < 60; n++ ) doors.Add( new DOOR( TYPE.none, 0, false ) );
		
		int indexPattern = 0;
		int diffIndexRange = 0;
		int diffIndex = -1;
		int nSegmentsBtw2Patterns = nMaxSgmtsBtw2Patterns;
		string patternName = string.Empty;
		
		while( doors.Count < nMaxDoors )
		{
			diffIndex = Mathf.Clamp( diffIndex+1, 0, doorsPatternsDiffIndex.Count-1);
			int indexPredefPattern = doorsPatternsDiffIndex[diffIndex] - 1;
			DOORPATTERN pattern = predefinedPatterns[indexPredefPattern];
			
			// Adds the pattern's own DOOR objects rather than copies, so repeated patterns share
			// entries.
			for( int d=0; d<pattern.doors.Count; d++ ) doors.Add( pattern.doors[d] );
			for( int d=0; d<nSegmentsBtw2Patterns; d++ ) doors.Add( new DOOR( TYPE.none, 0, false ) );
			indexPattern = (int)Mathf.Clamp( doors.Count * diffBaseIndexIncRate, 0, doorsPatternsDiffIndex.Count - 1 );
			diffIndexRange = (int)Mathf.Clamp( doors.Count * diffIndexRangeincRate, 0, diffMaxIndexRange );
			// The gap shrinks linearly and the cast truncates, e.g. max 10, min 4, rate 0.02: 200
			// doors give 6, and 400 doors give 2, clamped up to 4.
			nSegmentsBtw2Patterns = (int)Mathf.Clamp( nMaxSgmtsBtw2Patterns - (doors.Count * nSgmtsBtw2PatternsDecRate), nMinSgmtsBtw2Patterns, nMaxSgmtsBtw2Patterns );
		}
	}
}
