/*
 * Holds one stat value x out of max, tagged with a named Type. MeasureUI draws flipped types
 * (SPREAD, WATTS) from the right edge. ToString gives, for example, "SPREAD: 3/10(flipped)".
 */
using UnityEngine;
using UnityEngine.UI;

public class Measure {
	public readonly Type type;
	
	public readonly int x;
	public readonly int max;
	
	public Measure(Type type, int x, int max) {
		this.type = type;
		this.x = x;
		this.max = max;
	}
	
	public override string ToString () {
		return type.name +": "+ x +"/"+ max + (type.flipped ? "(flipped)" : string.Empty);
	}
	
	public class Type {
		public readonly string name;
		public readonly bool flipped;
		
		public Type(string name, bool flipped) {
			this.name = name;
			this.flipped = flipped;
		}
		
		public static readonly Measure.Type
			Health = new Measure.Type("HEALTH", false),
			Damage = new Measure.Type("DAMAGE", false),
			Speed = new Measure.Type("SPEED", false),
			Spread = new Measure.Type("SPREAD", true),
			Watts = new Measure.Type("WATTS", true),
			Charge = new Measure.Type("CHARGE", false);
	}
}
