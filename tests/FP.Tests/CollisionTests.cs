/*
 * These tests check terrain collision in two ways: by moving the stage's player and watching where
 * it settles, and by calling FPCollision's static checks on bare FPBaseObjects carrying Build.Box
 * hit boxes. Each test starts a scene before it builds any objects in it.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// FPBase360's movement over the stage's terrain (the player of play/'s stage) and FPCollision's tests.
/// </summary>
public class CollisionTests
{
	// The stage of play/ once its title card has ended and the player has control.
	static FPPlayer Playing()
	{
		Game.Start(Scenes.Stage);
		Game.Until(() => FPStage.timeEnabled);
		return Game.Player;
	}

	// A stage object at (x, y) in an empty scene.
	static FPBaseObject Obj(float x, float y, float angle = 0)
	{
		FPBaseObject obj = new GameObject("Object").AddComponent<FPBaseObject>();
		obj.position = new Vector2(x, y);
		obj.angle = angle;
		return obj;
	}

	// Solid terrain on the layer of plane A: a box whose top is at y = -90, from x = -100 to 100.
	static void Terrain()
	{
		GameObject go = Build.Object("Ground", 0, -100);
		go.tag = "Terrain Solid";
		go.layer = 8;
		// A box centred at y = -100 and 20 high spans y = -110 to -90. Layer 8 is the layer that
		// the plane-A terrain lookups below find and the plane-B lookup does not.
		go.AddComponent<BoxCollider2D>().size = new Vector2(200, 20);
		Build.Done(go);
	}

	[Fact]
	public void BodyFallsOntoABoxAndStandsOnIt()
	{
		FPPlayer player = Playing();
		// The player starts 200 above the low ground, so it is airborne on the first frame. It
		// lands with its centre one halfHeight above the surface, and the check after 30 more
		// frames shows it stays there.
		player.position = new Vector2(300, StageScene.LowGround + 200);
		Game.Run(1);
		Assert.False(player.onGround);
		Game.Until(() => player.onGround, 120);
		Assert.Equal("Ground A", player.colliderGround.name);
		Assert.Equal(StageScene.LowGround + player.halfHeight, player.position.y, 2);
		Game.Run(30);
		Assert.True(player.onGround);
		Assert.Equal(StageScene.LowGround + player.halfHeight, player.position.y, 2);
	}

	[Fact]
	public void RunningIntoAWallStops()
	{
		// The chest, 48 wide at x = 800, stands on the ground as a solid box.
		FPPlayer player = Playing();
		// The chest's left face is at 800 - 24 = 776.
		float wall = 800 - 24;
		player.position = new Vector2(wall - 100, StageScene.LowGround + player.halfHeight);
		Game.Until(() => player.colliderWall != null, 300, KeyCode.RightArrow);
		Assert.Equal("Chest", player.colliderWall.name);
		Game.Run(30, KeyCode.RightArrow);
		// The player ends with its right edge at the face, at most 1 unit short of it.
		Assert.InRange(player.position.x, wall - player.halfWidth - 1, wall - player.halfWidth + 0.01f);
	}

	[Fact]
	public void SlopeSetsGroundAngleAndTheBodyFollowsIt()
	{
		// The slope rises 160 over 400 from x = 1400.
		FPPlayer player = Playing();
		player.position = new Vector2(1300, StageScene.LowGround + player.halfHeight);
		Game.Until(() => player.position.x > 1600, 300, KeyCode.RightArrow);
		Assert.True(player.onGround);
		// The slope's angle is atan2(160, 400), about 21.8 degrees. The surface rises 0.4 per unit
		// of x past x = 1400. The body stands off the surface by halfHeight along the slope's
		// normal, so its vertical gap times cos(slope) gives halfHeight.
		float slope = Mathf.Atan2(160, 400);
		Assert.Equal(slope * Mathf.Rad2Deg, player.groundAngle, 0);
		float surface = StageScene.LowGround + (player.position.x - 1400) * 0.4f;
		Assert.Equal(player.halfHeight, (player.position.y - surface) * Mathf.Cos(slope), 0);
	}

	[Fact]
	public void OneWayPlatformHoldsFromAboveOnly()
	{
		// The platform's top is at y = -424, from x = 1050 to 1350; the player jumps up through it.
		FPPlayer player = Playing();
		player.position = new Vector2(1200, -520);
		// The player starts below the platform's top and is forced airborne with an upward speed
		// of 14. The first wait only ends once its feet are above y = -424, which shows that the
		// platform did not block it from below.
		player.onGround = false;
		player.velocity = new Vector2(0, 14);
		Game.Until(() => player.position.y - player.halfHeight > -424, 60);
		Game.Until(() => player.onGround, 120);
		Assert.Equal("Platform", player.colliderGround.name);
		Assert.Equal(-424 + player.halfHeight, player.position.y, 2);
	}

	[Fact]
	public void CheckAABBHitsOverlappingEnabledBoxesFacingTheirOwners()
	{
		Game.Start("Empty");
		FPBaseObject a = Obj(0, 0), b = Obj(30, 0);
		FPHitBox reach = Build.Box(0, 8, 28, -8), body = Build.Box(-8, 8, 8, -8);
		// Box a reaches x = 0 to 28 and b's body spans 22 to 38, so they overlap. Body against
		// body is -8..8 against 22..38, which misses. The box ending at 20 also misses.
		Assert.True(FPCollision.CheckAABB(a, reach, b, body));
		Assert.False(FPCollision.CheckAABB(a, body, b, body));
		Assert.True(FPCollision.CheckAABB(a, 0, 8, 28, -8, b, body));
		Assert.False(FPCollision.CheckAABB(a, 0, 8, 20, -8, b, body));
		body.enabled = false;
		Assert.False(FPCollision.CheckAABB(a, reach, b, body));
		// Facing left mirrors the box.
		body.enabled = true;
		// Mirrored, the reach spans -28 to 0, so it misses b at 30 and hits b once b is moved to
		// -30 (-38..-22).
		a.scale.x = -1;
		Assert.False(FPCollision.CheckAABB(a, reach, b, body));
		b.position.x = -30;
		Assert.True(FPCollision.CheckAABB(a, reach, b, body));
	}

	[Fact]
	public void CheckOOBBTurnsBoxesByTheirAngles()
	{
		Game.Start("Empty");
		FPBaseObject stick = Obj(0, 0), target = Obj(20, 20);
		FPHitBox length = Build.Box(0, 2, 40, -2), small = Build.Box(-4, 4, 4, -4);
		Assert.False(FPCollision.CheckOOBB(stick, length, target, small));
		// The target's box covers 16..24 on both axes. At 45 degrees the stick points along the
		// diagonal through (20, 20), about 28 units out and within its 40 length. At -45 it points
		// down-right and misses.
		stick.angle = 45;
		Assert.True(FPCollision.CheckOOBB(stick, length, target, small));
		stick.angle = -45;
		Assert.False(FPCollision.CheckOOBB(stick, length, target, small));
	}

	[Theory]
	[InlineData(0, 22, 1, 0, 24)]
	[InlineData(22, 0, 2, 24, 0)]
	[InlineData(-22, 0, 3, -24, 0)]
	[InlineData(0, -22, 4, 0, -24)]
	[InlineData(0, 40, 0, 0, 40)]
	public void SolidAABBPushesOutTheShortestWayAndNamesTheSide(float x, float y, int side, float endX, float endY)
	{
		Game.Start("Empty");
		FPBaseObject solid = Obj(0, 0), mover = Obj(x, y);
		// The solid spans -16..16 and the mover is 16 square. At (0, 22) they overlap by 2
		// vertically, so the mover is pushed to y = 24 and side 1 (top) is returned. Sides 2, 3
		// and 4 are right, left and bottom. At (0, 40) nothing overlaps, so 0 is returned and the
		// mover stays put.
		Assert.Equal(side, FPCollision.SolidAABB(solid, Build.Box(-16, 16, 16, -16), mover, Build.Box(-8, 8, 8, -8)));
		Assert.Equal(new Vector2(endX, endY), mover.position);
	}

	[Fact]
	public void CheckCircleHitsWithinTheSumOfTheRadii()
	{
		Game.Start("Empty");
		FPBaseObject a = Obj(0, 0), b = Obj(6, 8);
		// The centres are 10 apart: radii of 6 + 6 = 12 reach, 4 + 4 = 8 do not.
		Assert.True(FPCollision.CheckCircle(a, 6, b, 6));
		Assert.False(FPCollision.CheckCircle(a, 4, b, 4));
	}

	[Fact]
	public void CheckTerrainCircleHitsSolidTerrainOfItsPlane()
	{
		Game.Start("Empty");
		Terrain();
		// The object is 10 above the top at -90, so a radius of 12 touches the terrain and 8 does
		// not.
		FPBaseObject obj = Obj(0, -80);
		Assert.True(FPCollision.CheckTerrainCircle(obj, 12));
		Assert.False(FPCollision.CheckTerrainCircle(obj, 8));
		Assert.True(FPCollision.CheckTerrainCircle(new Vector2(0, -80), (int)PlaneLayerIDs.FG_PLANE_A, 12));
		Assert.False(FPCollision.CheckTerrainCircle(new Vector2(0, -80), (int)PlaneLayerIDs.FG_PLANE_B, 12));
	}

	[Fact]
	public void CheckTerrainOOBBTurnsTheBoxByTheObjectsAngle()
	{
		Game.Start("Empty");
		Terrain();
		FPBaseObject obj = Obj(0, -60);
		FPHitBox beam = Build.Box(0, 4, 40, -4);
		Assert.False(FPCollision.CheckTerrainOOBB(obj, beam));
		// The object is 30 above the top. The 40-long beam misses while horizontal; at -90 degrees
		// it points straight down, reaching y = -100, inside the box.
		obj.angle = -90;
		Assert.True(FPCollision.CheckTerrainOOBB(obj, beam));
	}
}
