/*
 * These handlers decide whether one on-screen object acting on another takes effect: a pour, a tap
 * filling a cup, or a drop into a bin. Each returns true when the action happened and false to
 * reject it. Position checks take one view's position, convert it into the other view's
 * coordinates, and compare the result with the receiver's size. Accepted pours also test and
 * change state strings and boolean attributes, then chain scheduled animations through two private
 * helper classes whose callbacks finish the visual steps.
 */
using System;
using System.Linq;
using CocosSharp;
using BriroVia;
using ExtensionMethods;
using Localization;
namespace BriroVia
{
    partial class Interactions
    {
		/// <summary>
		/// Object receives the pour and subject tips over it. Most checks return false at once, but
		/// the State rewrite at 39 runs before the checks that follow, and the branch at 56 depends
		/// on it having run.
		/// </summary>
		public static Boolean Pour(ObjectView Object, ObjectView subject)
		{
			AnimatedFlipAction action = new AnimatedFlipAction();
			action.TargetView = subject;
			// A pourer moving faster than 80 is refused, so a quick drag across the receiver does
			// not pour.
			if (action.TargetView.Object.MovingSpeed() > 80d)
				return false;
			if (action.TargetView.Object.Held && !action.TargetView.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
				return false;

			CCPoint position = Object.GetPositionValue();
			// The receiver's position is expressed in the pourer's coordinates, but it is measured
			// against the receiver's own size. For a receiver of height 40, local.Y 25 is refused
			// for the first target name, while every other target needs Y of at least 20.
			CCPoint local = Object.GetSuperview().ConvertPointBetweenViews(position, action.TargetView);

			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28764)))
			{
				if (local.Y > Object.Object.Height / 2f)
					return false;
			}
			else if (local.Y < Object.Object.Height / 2f)
				return false;
			if (local.X > Object.Object.Width / 2f)
				return false;

			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17292))
				&& Object.Object.IsType(ResourceStrings.DecryptResourceString(28688))
				&& Object.Object.Bool(ResourceStrings.DecryptResourceString(28780)))
				return false;

			if (Object.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(28798)))
				Object.Object.State = "dirty";

			// Each listed target name sets its own requirement on the receiver's State. For any
			// other target, an empty State passes. A non-empty State passes only for the name
			// tested at 61, and then only if the State matches or the receiver has the type tested
			// at 64.
			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28822)))
			{
				if (Object.Object.State.Contains(Names.State.empty))
					return false;
				if (!Object.Object.State.Contains(ResourceStrings.DecryptResourceString(23430)))
					return false;
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28852)))
			{
				if (!Object.Object.State.Contains(ResourceStrings.DecryptResourceString(23430)))
					return false;
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28886)))
			{
				if (!Object.Object.State.Contains("dirty"))
					return false;
			}
			else if (!Object.Object.State.IsEqualToString(""))
			{
				if (!action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17292)))
					return false;
				if (!Object.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(17124))
					&& !Object.Object.IsType(ResourceStrings.DecryptResourceString(28688)))
					return false;
			}

			// The poured flag blocks a second pour while the animation runs. PourDone clears it
			// when the pourer stands up again.
			if (action.TargetView.Object.Bool(Names.Attribute.poured))
				return false;
			action.TargetView.Object.BoolValue(Names.Attribute.poured, true);
			Bags.PlayfieldLayer layer = action.TargetView.RoomView;

			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28852)))
			{
				layer.GetOrLoadSound(ResourceStrings.DecryptResourceString(28914), true);
				Object.Object.State = "";
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28822)))
			{
				layer.GetOrLoadSound(ResourceStrings.DecryptResourceString(28914), true);
				string contents = action.TargetView.Object.String(ResourceStrings.DecryptResourceString(28914));
				// A missing string attribute becomes the empty string, so State is never set to
				// null.
				if (contents == null)
					contents = "";
				Object.Object.State = contents;
				Object.Object.BoolValue(ResourceStrings.DecryptResourceString(28780), false);
				Object.UpdateImage();
			}
			else
			{
				layer.GetOrLoadSound(ResourceStrings.DecryptResourceString(28930), false);
			}

			// This is a separate if, not part of the chain above, so it also runs after the
			// default sound branch at 90.
			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17292)))
			{
				if (Object.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(17124)))
					Object.Object.State = ResourceStrings.DecryptResourceString(17138);
				else if (!Object.Object.IsType(ResourceStrings.DecryptResourceString(28688)))
					Object.Object.State = ResourceStrings.DecryptResourceString(17292);
				Object.Object.BoolValue(ResourceStrings.DecryptResourceString(28780), true);
				Object.UpdateImage();
			}

			// Each of these target names writes a fixed State to the receiver and redraws it.
			if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17312)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17010);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17334)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17038);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17304)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17096);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17240)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17124);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17276)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17124);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17252)))
			{
				Object.Object.State = ResourceStrings.DecryptResourceString(17124);
				Object.UpdateImage();
			}
			else if (action.TargetView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28886)))
			{
				Object.Object.State = Names.State.empty;
				Object.UpdateImage();
			}

			// The first step rotates the pourer to -90 degrees. Its completion, AnimateFlip,
			// schedules the return to 0 degrees and the clearing of the flag.
			Nodes.UiView.Schedule(0.15, 0d, AnimationOptions.EaseType.EaseInOut, new Action(action.TiltDown), new Action<bool>(action.AnimateFlip));
			return true;
		}

		public static Boolean Pour_soup(ObjectView bowl, ObjectView pot)
		{
			// Only a bowl whose State contains "dirty" is emptied; any other State leaves the bowl
			// unchanged.
			if(bowl.Object.State.Contains("dirty"))
			{
				bowl.Object.State = Names.State.empty;
				bowl.UpdateImage();
				return true;
			}
			return false;
		}
		public static Boolean Only_stack_self(ObjectView item, ObjectView can)
		{
            return false;
		}
		/// <summary>
		/// The can's State, sound and attribute at 176 all change before the poured flag is tested
		/// at 178. A call that returns false there has still rewritten them.
		/// </summary>
		public static Boolean Pour_can(ObjectView can, ObjectView pot)
		{
			FlipAndDestroyAction action = new FlipAndDestroyAction();
			action.FirstTargetView = can;
			if (action.FirstTargetView.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(24942)))
				return false;
			// The speed limit is 2 when the resource cache is ready and 8 otherwise.
			if (action.FirstTargetView.Object.Vector_squared > (ResourceCache.IsReady() ? 2 : 8))
				return false;

			CCPoint canhand = action.FirstTargetView.GetPositionValue();
			CCPoint p = pot.GetSuperview().ConvertPointBetweenViews(canhand, pot);
			// The can's point must be at or below the pot's origin, with X from half the pot's
			// width up to 10 short of its right edge. For a pot 100 wide, X from 50 to 90 is
			// accepted.
			if (p.Y > 0f)
				return false;
			if (p.X < pot.Object.Width / 2f)
				return false;
			if (p.X > pot.Object.Width - 10f)
				return false;

			action.FirstTargetView.Object.State = ResourceStrings.DecryptResourceString(24942);
			action.FirstTargetView.Object.BoolValue(ResourceStrings.DecryptResourceString(5700), false);
			action.FirstTargetView.PlaySound();
			if(action.FirstTargetView.Object.Bool(Names.Attribute.poured))
				return false;
			action.FirstTargetView.Object.BoolValue(Names.Attribute.poured, true);
			Nodes.UiView.Schedule(0.15, 0d, AnimationOptions.EaseType.EaseInOut, new Action(action.TiltUp), new Action<bool>(action.AnimateFlipDown));

			// A new object is built from one property, added to the can's room, and held by the
			// pot. It starts 10 points left of the can's point at a quarter of its horizontal
			// scale.
			Dictionaries.PropertyBag properties = new Dictionaries.PropertyBag();
			properties.SetObjectForKey(ResourceStrings.DecryptResourceString(28942), ResourceStrings.DecryptResourceString(5206));
			DHObject e = new DHObject(properties, action.FirstTargetView.Object.Room);
			action.FirstTargetView.Object.Room.AddObject(e);
			action.SecondTargetView = new ObjectView(e);
			pot.Hold(action.SecondTargetView, ResourceStrings.DecryptResourceString(28886));
			action.SecondTargetView.ApplyPosition(new CCPoint(p.X - 10f, p.Y));
			// Center is only the target here. CenterAndShrink moves the view there later, 18
			// across and a quarter of the object's height below the pot's top.
			action.SecondTargetView.Object.Center = new CCPoint(18f, pot.Object.Height - action.SecondTargetView.Object.Height / 4f);
			action.SecondTargetView.SetScaleXValue(0.25f);
			Nodes.UiView.Schedule(0.4, 0.1, AnimationOptions.EaseType.EaseInOut, new Action(action.CenterAndShrink), new Action<bool>(action.DestroyAfterFlip));
			return true;
		}

		public static Boolean Fillcup(ObjectView subject, ObjectView sinktap)
		{
			// The tap must be filling and the cup's State empty. The tap's X in cup coordinates
			// must lie between Width/16 and 3·Width/4, so a 64-wide cup accepts 4 to 48.
			if (!sinktap.Object.Bool (Names.Attribute.filling))
				return false;
			if(!subject.Object.State.IsEqualToString(""))
				return false;
			CCPoint a = sinktap.GetPositionValue();
			CCPoint b = sinktap.GetSuperview ().ConvertPointBetweenViews (a, subject);
			if (b.X < subject.Object.Width/ 16f)
				return false;
			if (b.X > 3f*subject.Object.Width / 4f)
				return false;

			Animations.Ic_slurpee_fillFrom(subject,sinktap);
			return true;
		}

		/// <summary>
		/// This check changes nothing. It requires Object to be held and every object that subject
		/// holds to be flagged held. If subject holds nothing, only the first test matters.
		/// </summary>
		public static bool Bin_test(DHObject Object, DHObject subject)
		{
            if (!Object.Bool(Names.Attribute.held))
                return false;
            foreach (DHObject h in subject.AllHeldObjects())
            {
                if (!h.Bool(Names.Attribute.held))
                    return false;
            }
            return true;

        }

		/// <summary>
		/// The checks match Bin_test, except that here the held objects are taken from the dropped
		/// item itself.
		/// </summary>
		public static Boolean Bin(ObjectView Object, ObjectView bin)
		{
			if(!Object.Object.Bool(Names.Attribute.held))
				return false;
			
			foreach (DHObject subject in Object.Object.AllHeldObjects())
			{
				if(!subject.Bool(Names.Attribute.held))
					return false;
			}

			// Queued animations are removed first so they cannot move the item away from the bin.
			App.Animation.AnimationQueue.GetInstance().RemoveEntriesFor(Object);
			Object.Object.Center = bin.GetPositionValue();
			// One unit of Z below the bin draws the item behind it.
			Object.Object.Z = bin.Object.Z - 1f;
			// Wide items are scaled so they draw at 50 across; a width of 80 gives a scale of
			// 0.625.
			if (Object.Object.Width > 50f)
			{
				float scale = 50f / Object.Object.Width;
				Object.SetScaleXValue(scale);
			}
            bin.PlaySound ();

			bool keep = Randomness.AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6482));
			// The item is reset only when the setting is on and the item lacks the tested flag;
			// otherwise it is destroyed. Either way this happens after 0.25 seconds.
			if (!Object.Object.Bool(ResourceStrings.DecryptResourceString(28978)) && keep)
				((CCNode)Object).ScheduleOnce(new Action<float>(Object.Reset), 0.25f);
			else
				((CCNode)Object).ScheduleOnce(new Action<float>(Object.Destroy), 0.25f);

			return true; 

		}

		/// <summary>The bottle tips over the cup, then stands up again, ready to pour once more.</summary>
		private sealed class AnimatedFlipAction
		{
			/// <summary>
			/// Pour sets this before scheduling, and every callback acts on it.
			/// </summary>
			public ObjectView TargetView;

			internal void TiltDown()
			{
				TargetView.SetRotationValue(-90f);
			}

			/// <summary>
			/// The flag from the first animation is ignored; the stand-up is always scheduled.
			/// </summary>
			internal void AnimateFlip(bool f)
			{
				Nodes.UiView.Schedule(0.15, 0.3d, AnimationOptions.EaseType.EaseInOut, new Action(StandUp), new Action<bool>(PourDone));
			}

			internal void StandUp()
			{
				TargetView.SetRotationValue(0f);
			}

			internal void PourDone(bool f)
			{
				TargetView.Object.BoolValue(Names.Attribute.poured, false);
			}
		}

		/// <summary>The can tips over the pot and turns back; what it held drops into the pot and is gone.</summary>
		private sealed class FlipAndDestroyAction
		{
			public ObjectView FirstTargetView;
			/// <summary>
			/// This stays null until Pour_can creates the poured object. CenterAndShrink and
			/// DestroyAfterFlip both need it.
			/// </summary>
			public ObjectView SecondTargetView;

			internal void TiltUp()
			{
				FirstTargetView.SetRotationValue(-120f);
			}

			internal void AnimateFlipDown(bool f)
			{
				// With no completion callback, the can's sequence ends once it is upright.
				Nodes.UiView.Schedule(0.15, 0.2d, AnimationOptions.EaseType.EaseInOut, new Action(FlipDown), null);
			}

			internal void FlipDown()
			{
				FirstTargetView.SetRotationValue(0f);
			}

			internal void CenterAndShrink()
			{
				SecondTargetView.ApplyPosition(SecondTargetView.Object.Center);
				SecondTargetView.SetScaleXValue(0.1f);
			}

			internal void DestroyAfterFlip(bool f)
			{
				SecondTargetView.Destroy();
			}
		}
    }

}
