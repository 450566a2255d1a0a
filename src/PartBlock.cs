/*
 * Plain square hull part, jointed on all four sides with mass 1, that draws air trails from its
 * four corners. Each trail is updated in FixedUpdate at a corner point and drawn in LateUpdate
 * toward a diagonal direction. Which corners show trails is recomputed on mount from the neighbour
 * flags in fullBlockMatrix.
 */
using UnityEngine;

public class PartBlock : PartBase {

	public override bool[] GetJoints() {
		return jointsX;
	}
	public override float GetMass() {
		return 1f;
	}
	public override bool GetRequiresBattery() {
		return false;
	}
	public override string GetDisplayName() {return "Block";}
	public override string GetDescription() {return "the main building-block of your ship";}
	public override GameObject GetPrefab() {return ResourceLoader.prefabPartBlock;}
	public override bool GetIsFullBlock() {return true;}
	public override GameObject GetIconPrefab() {return ResourceLoader.iconBlock;}

	private const float halfSqrt2 = .70710677f;
	private AirTrail[] airTrails = new AirTrail[4]; // 4 corners
	private bool[] airTrailsEnabled = new bool[4];
	private readonly Vector2[] airTrailTargetDirs = new Vector2[] { // normalized ( (.5, -.5), (-.5, -.5), (.5, .5), (-.5, .5) )
		new Vector2(.7071068f, -.7071068f),
		new Vector2(-.7071068f, -.7071068f),
		new Vector2(.7071068f, .7071068f),
		new Vector2(-.7071068f, .7071068f)
	};
	
	private static bool[] jointsX = new bool[] {true, true, true, true};

	protected override void CustomStart() {
		for(int i = 0; i < airTrails.Length; i++) {
			airTrails[i] = new AirTrail();
			FixAirTrailsEnabled();
		}
	}

	protected override void CustomFixedUpdate() {
		Rigidbody2D rb = GetRigidBody();
		// Each trail is fed its corner point at ±0.39 in local space, converted to world space,
		// along with the rigidbody found above.
		if (airTrailsEnabled[0]) airTrails[0].Update(transform.TransformPoint(new Vector2(-.39f, -.39f)), rb);
		if (airTrailsEnabled[1]) airTrails[1].Update(transform.TransformPoint(new Vector2(.39f, -.39f)), rb);
		if (airTrailsEnabled[2]) airTrails[2].Update(transform.TransformPoint(new Vector2(-.39f, .39f)), rb);
		if (airTrailsEnabled[3]) airTrails[3].Update(transform.TransformPoint(new Vector2(.39f, .39f)), rb);
	}

	protected override void CustomLateUpdate() {
		Rigidbody2D rb = GetRigidBody();
		for(int i = 0; i < airTrails.Length; i++) {
			AirTrail airTrail = airTrails[i];
			if (airTrailsEnabled[i]) airTrail.Draw(rb, airTrailTargetDirs[i]);
		}
	}

	public void FixAirTrailsEnabled() {
		// A loose block shows all four trails.
		if (GetIsLone()) {
			for(int i = 0; i < airTrailsEnabled.Length; i++) airTrailsEnabled[i] = true;
		} else {
			// Otherwise a corner keeps its trail only if the matrix marks its corner cell and both
			// adjoining edge cells. Results are written at indices offset by rot, so with rot 1
			// the [0,0] group sets index 1.
			airTrailsEnabled[Util.Mod(rot, 4)] = fullBlockMatrix[0, 0] && fullBlockMatrix[1, 0] && fullBlockMatrix[0, 1];
			airTrailsEnabled[Util.Mod(rot + 1, 4)] = fullBlockMatrix[2, 0] && fullBlockMatrix[1, 0] && fullBlockMatrix[2, 1];
			airTrailsEnabled[Util.Mod(rot + 2, 4)] = fullBlockMatrix[0, 2] && fullBlockMatrix[1, 2] && fullBlockMatrix[0, 1];
			airTrailsEnabled[Util.Mod(rot + 3, 4)] = fullBlockMatrix[2, 2] && fullBlockMatrix[1, 2] && fullBlockMatrix[2, 1];
		}
	}

	public override void OnMount() {
		base.OnMount();
		// Mounting changes the neighbours, so the trail flags are recomputed.
		FixAirTrailsEnabled();
	}
}
