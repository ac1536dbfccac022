/*
 * Sums an object's weight with that of everything it holds, averages speed and direction from its
 * position trail, and supplies a clock for the object. MovingSpeed stores its average in
 * positionTrailSpeed and reuses it while positionTrailFlag stays set, while MovingVector
 * recomputes on every call.
 */
using System;
using System.Text;
using ExtensionMethods;
using Movement;
using GameData;
using GameItems;

namespace BriroVia {
	partial class DHObject : ValueFactory {
		public float TotalWeight() {
			float weight = 0;

			// Own mass counts only when neither this object nor its holder is moving; held objects
			// are still added below.
			if (moving == false && held_by.Moving == false) {
				float mass = (float)NumberValue ("Mass");

				if (mass == 0) {
					// Area fallback, e.g. 100 by 200 gives 4.
					mass = width * height / 5000;
				}

				if (IsType ("Human")) {
					// Mass acts as a percentage here, e.g. Mass 80 gives 80 * 80 / 100 = 64.
					mass = mass * (float)NumberValue ("Mass") / 100;
				}

				if (State.Length > 5 && State.Substring(0,5).IsEqualToString("Bloom")) {
					// The stage number follows "Bloom"; int.Parse throws if it is not numeric.
					float percentage = int.Parse(State.Substring(5));

					if (percentage == 4) {
						percentage = 3.5f;
					}

					// Stage 2 halves the mass; stage 4 counts as 3.5, leaving an eighth rather
					// than zero.
					mass *= (4-percentage) / 4;
				}

				weight += mass;
			}
			
			foreach (var obj in AllHeldObjects()) {
				weight += obj.TotalWeight();
			}
			
			return weight;
		}
		
		public double MovingSpeed() {
			if (positionTrailFlag == false) {
				if (positionTrail.Count >= 2) {
					double positionTrailSpeed = 0;
					foreach (var item in positionTrail) {
						positionTrailSpeed += item[2].FloatValue();
					}
					// Mean of column 2 over all trail entries.
					this.positionTrailSpeed = positionTrailSpeed / positionTrail.Count;
					positionTrailFlag = true;
					return this.positionTrailSpeed;
				} else {
					return 0;
				}
			} else {
				return positionTrailSpeed;
			}
		}

		public MovingVector MovingVector() {
			if (positionTrail.Count >= 2) {
				double Vx = 0;
				double Vy = 0;
				foreach (var item in positionTrail) {
					double Z = item[3].FloatValue();
					double R = item[4].FloatValue();
					Vx = Vx + Z;
					Vy = Vy + R;
				}
				// X and Y are the means of columns 3 and 4.
				positionTrailVector.X = Vx / positionTrail.Count;
				positionTrailVector.Y = Vy / positionTrail.Count;
				
				return positionTrailVector; 
			} else {
				return default(MovingVector);
			}
		}

		public void MPCsetTime(DateTime date) {
			MPCtime = date;
		}

		public DateTime? ObjectTime() {
			if (MPCtime != null) {
				return MPCtime;
			} else {
				// Uses the current local time when no time was set.
				return DateTime.Now;
			}
		}

		~DHObject() {
			// destructor for releasing
			ResourceCache.UnregisterObject(this);
		}
		
		internal override void ToXml (StringBuilder xml, int level)
		{
		}
		
		internal override void ToBinary (BinaryOutput outPlist)
		{
		}
		
		internal override void ToASCII (StringBuilder ascii, int level)
		{
		}
		
		internal override void ToASCIIGnuStep (StringBuilder ascii, int level)
		{
		}
		
		public override bool Equals (ValueFactory obj)
		{
			return ReferenceEquals(this, obj);
		}
	}
}
