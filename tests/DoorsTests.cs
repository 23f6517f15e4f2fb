// The run's door sequence built from the patterns and the difficulty list, and the turn a relative
// door takes from the previous one; DoorsPattern hosted on the engine stand-in.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using TYPE = DoorsPattern.TYPE;

public class DoorsTests
{
	/// <summary>
	/// Starts a fresh play and builds a DoorsPattern whose patterns become text assets named
	/// pattern1, pattern2 and so on. It allows at most 80 doors, with gaps between patterns
	/// shrinking by 0.08 a door from 10 down to 4; start() is called after the build.
	/// </summary>
	static DoorsPattern Host(string difficulty, params string[] patterns)
	{
		Play.Start();
		DoorsPattern doorsPattern = null;
		UnityEngine.Engine.Build(() =>
		{
			doorsPattern = Levels.Add<DoorsPattern>(Levels.Obj("DoorsPattern"), d =>
			{
				d.xmlDoorsPatterns = patterns.Select((xml, n) => new TextAsset("pattern" + (n + 1), xml)).ToArray();
				d.doorsPatternsDifficultyFile = new TextAsset("difficulty", difficulty);
				d.nMaxDoors = 80;
				d.nMaxSgmtsBtw2Patterns = 10;
				d.nMinSgmtsBtw2Patterns = 4;
				d.nSgmtsBtw2PatternsDecRate = 0.08f;
			});
			Levels.Add<ObjectRecyclerManagement>(Levels.Obj("ObjectRecyclerManagement"));
		});
		doorsPattern.start();
		return doorsPattern;
	}

	static IEnumerable<TYPE> Read(DoorsPattern doorsPattern, int count)
	{
		// ToList reads every door at once and in order, since each read of nextDoorType moves the
		// sequence on.
		return Enumerable.Range(0, count).Select(n => doorsPattern.nextDoorType).ToList();
	}

	static IEnumerable<TYPE> Repeat(TYPE type, int count)
	{
		return Enumerable.Repeat(type, count);
	}

	[Fact]
	public void SequenceFollowsTheDifficultyListWithShrinkingGapsAndReplays()
	{
		// The difficulty list names pattern 2, then 1, then 2. The expected types show pattern 2's
		// type 3 read as demi, and pattern 1's types 1 and 2 as fermee and troisquart.
		DoorsPattern doorsPattern = Host("2\n1\n2\n1\n",
			"<PATTERN>\n<DOOR type=\"1\" angle=\"0\" relative=\"0\"/>\n<DOOR type=\"2\" angle=\"45\" relative=\"1\"/>\n</PATTERN>",
			"<PATTERN>\n<DOOR type=\"3\" angle=\"0\" relative=\"0\"/>\n</PATTERN>");
		// Gaps: 10 at first, then 10 - 71 x 0.08 = 4.3 gives 4, then 10 - 77 x 0.08 = 3.8 clamped to 4;
		// the third pattern ends past 80 doors, so the fourth difficulty entry is never used.
		IEnumerable<TYPE> expected = Repeat(TYPE.none, 60)
			.Append(TYPE.demi).Concat(Repeat(TYPE.none, 10))
			.Append(TYPE.fermee).Append(TYPE.troisquart).Concat(Repeat(TYPE.none, 4))
			.Append(TYPE.demi).Concat(Repeat(TYPE.none, 4));
		Assert.Equal(expected, Read(doorsPattern, 82));
		// After the 82 doors the sequence starts again: the next door is empty and indexDoor is
		// back at 0.
		Assert.Equal(TYPE.none, doorsPattern.nextDoorType);
		Assert.Equal(0, Play.Field<int>(doorsPattern, "indexDoor"));
		// That read took door 0, so 70 more reach door 70. The next two are doors 71 and 72, where
		// pattern 1 stood the first time (60 + 1 + 10 = 71), and the angle 45 and the relative
		// flag come from its second door.
		Read(doorsPattern, 70);
		Assert.Equal(new[] { TYPE.fermee, TYPE.troisquart }, Read(doorsPattern, 2));
		Assert.Equal(45, doorsPattern.currAngle);
		Assert.True(doorsPattern.currRelToPrevious);
		// Init restarts the sequence, so the 61st door read is again the first pattern's demi.
		doorsPattern.Init();
		Assert.Equal(TYPE.demi, Read(doorsPattern, 61).Last());
	}

	[Fact]
	public void FractionalAngleReadsTheSameOnACommaDevice()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// French formatting uses a decimal comma, so the "22.5" in the pattern must still be read
		// as 22.5. The finally block puts the thread's culture back for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			DoorsPattern doorsPattern = Host("1", "<PATTERN>\n<DOOR type=\"1\" angle=\"22.5\" relative=\"1\"/>\n</PATTERN>");
			// The only pattern starts at door 60, so 61 reads reach its one door.
			Read(doorsPattern, 61);
			Assert.Equal(22.5f, doorsPattern.currAngle);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void RelativeDoorTurnsToThePatternAngleFromThePreviousDoorWithItsSign()
	{
		DoorsPattern doorsPattern = Host("1",
			"<PATTERN>\n<DOOR type=\"0\" angle=\"90\" relative=\"1\"/>\n<DOOR type=\"0\" angle=\"90\" relative=\"1\"/>\n</PATTERN>");
		// The previous door's right axis is the tunnel axis x; its forward is z.
		GameObject previous = new GameObject("PreviousDoor");
		// Sixty reads bring the sequence up to the pattern's doors.
		Read(doorsPattern, 60);
		foreach (float offset in new[] { 30f, -30f })
		{
			GameObject door = new GameObject("Door");
			door.transform.position = new Vector3(3, 0, 0);
			door.transform.rotation = Quaternion.AngleAxis(offset, Vector3.right);
			// NextFreeDoor is expected to give no door here; PositionDoor then turns the door by
			// the pattern's relative 90 degrees.
			Assert.Null(doorsPattern.NextFreeDoor(previous));
			doorsPattern.PositionDoor(door);
			Vector3 forward = door.transform.forward;
			// Turning the previous forward z by 90 degrees about x gives (0, -1, 0) in Unity's
			// left-handed axes. The door's own starting tilt of 30 or -30 degrees must not change
			// that result.
			Assert.True((forward - new Vector3(0, -1, 0)).magnitude < 1e-4f, offset + ": " + forward.x + " " + forward.y + " " + forward.z);
			Assert.True((door.transform.right - Vector3.right).magnitude < 1e-4f);
		}
	}
}
