/*
 * Interaction handlers for room objects; most take an object view and a subject view and return
 * whether the interaction took effect. Sleep, Petsleep, Liedown and Wakeup switch a bed's
 * Position_state between "unmade" and "made". Sleep also moves objects resting on the bed into the
 * room. Blow_bubbles spawns short-lived bubble objects, throttled by a timestamp stored on the
 * subject. Hang_clothes and Hang_towel attach items to a holder, while Put_in_tube and Shave each
 * have a stop method that undoes their state and sound changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using Localization;
namespace BriroVia
{
	partial class Interactions
    {
        /// <summary>
        /// Returns true on every path, including when nothing changes: not a bed, already unmade,
        /// or "lucy" meeting either listed person type.
        /// </summary>
        public static bool Sleep (ObjectView Object, ObjectView subject)
        {
            if(!Object.Object.IsType("bed")){ return true;}
			if(Object.Object.Position_state.IsEqualToString("unmade")){ return true;}
			if (subject.Object.Name.IsEqualToString("lucy"))
			{
				if (Object.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(25126)))
					 {return true;}
				if (Object.Object.PersonType.IsEqualToString("cat"))
					 {return true;}
			}

			// Opacity of every subview is reset to full before any of them are dropped.
			foreach(UiView objects in Object.GetSubviewList()){
					objects.SetOpacityValue(1f);
			}
			bool dropped = false;
			// Iterates over a copy of the subview list, so Drop can change the live list without
			// disturbing the loop.
			foreach(UiView objects in new List<UiView>(Object.GetSubviewList())){
				var child = objects as ObjectView;
				if(child==null || child.Object.IsType(ResourceStrings.DecryptResourceString(29630))){ continue;}
				// Converts the child's position from its current superview into room coordinates
				// before it is detached, so it stays in the same place on screen.
				objects.ApplyPosition(subject.RoomView.ConvertPointFromView(objects.GetPositionValue(), objects.GetSuperview()));
				Object.Drop(child);
				// The child keeps its own X but takes the bed's Y.
				child.Object.PlaceAt(new CCPoint(objects.GetPositionValue().X,Object.GetPositionValue().Y));
				child.UpdatePosition();
				child.UpdateImage();
				// Z order is Z*200 plus a per-object value. For example, Z 2 and value 5 give 405,
				// so Z decides the layer and the value orders items within that layer while it
				// stays below 200.
				objects.attachment.SetZOrder((int)(child.Object.Z*200f+child.Object.Value(ResourceStrings.DecryptResourceString(8204))));
				dropped = true;
			}
			// The object and room are marked for refresh only when at least one child was dropped.
			if(dropped){
				Object.Object.Updated();
				Object.Object.NeedsFetcherUpdate=true;
				Game.RoomLayer.Instance.MarkNeedsDisplay();
			}
			Object.Object.Position_state="unmade";
			Object.UpdateImage();
			if(subject.Object.Name.IsEqualToString("lucy")){
				Object.Object.Center=new CCPoint(subject.GetPositionValue().X+15,Object.GetPositionValue().Y);
			}
			if(Object.Object.IsType("bear")){
				Object.Object.ValueValue("height",(double)subject.Object.Value("height"));
			}
			return true;
        }

        /// <summary>
        /// Does the same bed switch as Sleep, without the person-type checks and without dropping
        /// children.
        /// </summary>
        public static bool Petsleep (ObjectView Object, ObjectView subject)
        {
			if(!Object.Object.IsType("bed")){return true;}
			if(Object.Object.Position_state.IsEqualToString("unmade")){return true;}
			Object.Object.Position_state="unmade";
			Object.UpdateImage();

			if (subject.Object.Name.IsEqualToString("lucy"))
			 {Object.Object.Center=new CCPoint(subject.GetPositionValue().X+15,Object.GetPositionValue().Y);

				}
			return true;

        }

        /// <summary>
        /// Unlike Sleep, this matches by Name rather than type. It returns false when there is no
        /// match or the bed is already unmade, and it zeroes Vector_x.
        /// </summary>
        public static bool Liedown(ObjectView Object, ObjectView subject)
        {
			if(Object.Object.Name.IsEqualToString("bed") || Object.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
				if(Object.Object.Position_state.IsEqualToString("unmade")){return false;}
				Object.Object.Vector_x=0;
				Object.Object.Position_state="unmade";
			Object.UpdateImage();
			return true;}
			return false;
        }

        public static bool Wakeup (ObjectView Object, ObjectView subject)
        {
			// Uses Contains, so any state that includes "unmade" counts as occupied.
			if(!Object.Object.Position_state.Contains("unmade")){ return true;}
			Object.Object.Position_state="made";Object.Object.Drop_position_state="";
			Object.UpdateImage();

			foreach(UiView objects in Object.GetSubviewList()){
					objects.SetOpacityValue(1f);

			}
			return true;
        }

        public static bool Put_in_tube(ObjectView Object, ObjectView subject)
        {
			subject.Object.Position_state="exhalted";
			subject.UpdateImage();
			Object.PlaySound();
			return true;

		}

		/// <summary>
		/// Clears the state set by Put_in_tube.
		/// </summary>
		public static void Put_in_tube_stop(ObjectView subject)
		{
			subject.Object.Position_state="";
			subject.UpdateImage();

		}

		public static bool Blow_bubbles(ObjectView Object, ObjectView subject)
        {
			var ObjectP = Object.GetPositionValue();
			var p = Object.GetSuperview().ConvertPointBetweenViews(ObjectP, subject);
			// The point is measured in the subject's coordinates. Bubbles start only near the
			// subject's middle half horizontally and above the given height limit.
			if(p.Y<Object.Object.Height/2-90){return false;}
			if(p.X<subject.Object.Width/4)
			{return false;}
			if(p.X>3*subject.Object.Width/4){ return false;}
			if(Object.Object.Value("state")==0){ return false;}
			var now = DateTime.UtcNow;
			// Throttle example: the first call stores the time and blows. A call 300 ms later is
			// within 500 ms, so it blows. At 800 ms it returns false. At 2100 ms the stored time
			// is reset, but this call still fails because the interval is measured from the old
			// time. The next call within 500 ms of the reset blows again.
			DateTime? objectdate = subject.Object.ObjectValue("date").UnwrapValue() as DateTime?;
			if(!objectdate.HasValue || now.Subtract(objectdate.Value).TotalMilliseconds>2000)
			{subject.Object.ObjectValue("date", DateTime.UtcNow);}
			if(objectdate.HasValue){
			var interval = now.Subtract(objectdate.Value);
			if(interval.TotalMilliseconds>500){ return false;}}

			subject.PlaySound();
			var datetime = new Dictionaries.PropertyBag();
			datetime.SetObjectForKey("bubble","name");
			datetime.SetObjectForKey(ResourceStrings.DecryptResourceString(29742),ResourceStrings.DecryptResourceString(5206));
			datetime.SetObjectForKey(ResourceStrings.DecryptResourceString(29778),ResourceStrings.DecryptResourceString(5908));
			datetime.SetObjectForKey("fixed","type");

			// The bubble starts 10 left of the subject's room position, and vertically the
			// subject's height minus 10 above it.
			datetime.SetValueForKey(GameItems.ValueFactory.FromNumber(subject.RoomView.ConvertPointFromView(subject.GetPositionValue(), subject.GetSuperview()).X-10),"x");
			datetime.SetValueForKey(GameItems.ValueFactory.FromNumber(subject.RoomView.ConvertPointFromView(subject.GetPositionValue(), subject.GetSuperview()).Y-subject.Object.Height+10),"y");
			datetime.SetValueForKey(GameItems.ValueFactory.FromLong(1001L),ResourceStrings.DecryptResourceString(5174));
			var now1 = DateTime.UtcNow;
			// Deletion time is now plus NextRandomNumber()%5000 milliseconds plus 2 seconds.
			now1=now1.AddMilliseconds(Randomness.AppUtilities.NextRandomNumber()%5000);
			datetime.SetValueForKey(GameItems.ValueFactory.FromObject(now1.AddSeconds(2)),"delete");
			// For a non-negative random number, scale ranges from 0.5 to 0.995.
			datetime.SetValueForKey(GameItems.ValueFactory.FromNumber((float)(Randomness.AppUtilities.NextRandomNumber()%100)/200d+0.5),"scale");

			var frame = new DHObject(datetime, Object.Object.Room);
			Object.Object.Room.AddObject(frame);
			frame.Vector_x=10+Randomness.AppUtilities.NextRandomNumber()%15;
			 frame.Vector_y = -10-Randomness.AppUtilities.NextRandomNumber()%10;
			// Subjects right of room X 512 send the bubble leftward.
			if(subject.RoomView.ConvertPointFromView(subject.GetPositionValue(), subject.GetSuperview()).X>512){frame.Vector_x=-frame.Vector_x;}
			var newView = new ObjectView(frame);
			subject.RoomView.addSubview(newView);

				return true;

        }

        public static bool Hang_clothes(ObjectView clothes, ObjectView rail)
        {
			// Clothes may overhang either end of the rail by up to half their width. With width
			// 60, a left edge at -20 is accepted, then the center is clamped to 30 so the clothes
			// sit flush with the rail start.
			int half = (int)(clothes.Object.Width/2);
			var p = rail.ConvertPointFromView(new CCPoint(clothes.GetFrameRect().origin.X,0), clothes.GetSuperview());
			if(p.X<-half){ return false;}
			var p2 = rail.ConvertPointFromView(new CCPoint(clothes.GetFrameRect().origin.X+clothes.GetFrameRect().Size.Width,0), clothes.GetSuperview());
			if(p2.X>rail.Object.Width+half){ return false;}
			// Lifts the clothes by half their height before the rail holds them.
			clothes.ApplyPosition(new CCPoint(clothes.GetPositionValue().X,clothes.GetPositionValue().Y-clothes.Object.Height/2));
			rail.PlaySound();
			rail.Hold(clothes, ResourceStrings.DecryptResourceString(29824));
			if(p.X<0)
			{
				clothes.Object.Center=new CCPoint(clothes.Object.Width/2,0);
				clothes.Object.SetPositionOnRail();

			} else if(p2.X>rail.Object.Width)
			{
				clothes.Object.Center=new CCPoint(rail.Object.Width-clothes.Object.Width/2,0);
				clothes.Object.SetPositionOnRail();
			} else
			{
				clothes.Object.SetPositionOnRail();
			}
			clothes.UpdatePosition();
			return true;

        }
        public static bool Hang_towel(ObjectView xObject, ObjectView subject)
        {
			if(!xObject.Object.IsType("towel")){return false;}
			// Centers the towel on the holder's X and Height/2-10 below its position, on the
			// holder's Z level.
			xObject.Object.Center=new CCPoint(subject.GetPositionValue().X,subject.GetPositionValue().Y+xObject.Object.Height/2-10);
			xObject.Object.Z=subject.Object.Z;
			xObject.UpdatePosition();
			xObject.Object.Position_state="unholdable";
			return true;
        }

        public static bool Shave (ObjectView Object, ObjectView subject)
        {
			var p = Object.GetPositionValue();
			var p2 = Object.GetSuperview().ConvertPointBetweenViews(p, subject);
			// Accepts only a band between Height/2-80 and Height/2-55 and the middle half of the
			// width.
			if(p2.Y<subject.Object.Height/2-80){ return false;}
			if(p2.Y>subject.Object.Height/2-55){ return false;}
			if(p2.X<subject.Object.Width/4){ return false;}
			if(p2.X>3*subject.Object.Width/4){ return false;}
			// The sound plays on every accepted call, but the volume swap and holding state run
			// only once while "holding" is false.
			subject.PlayBackgroundSound("sabunagi");
			if(Object.Object.Bool("holding")){ return true;}
			subject.BackgroundSound.SetVolume(1);
			if(Object.BackgroundSound!=null){
			Object.BackgroundSound.SetVolume(0);}

			Object.Object.BoolValue("holding",true);
			Object.Object.State="holding";
			Object.UpdateImage();
			return true;
        }

		public static bool Shave_stop(ObjectView Object)
		{
			// Reverses Shave's volume swap and clears the holding state.
			Object.InteractingWith.BackgroundSound.SetVolume(0);
			if(Object.BackgroundSound!=null)
				{
				Object.BackgroundSound.SetVolume(1);
			}
			Object.Object.BoolValue("holding",false);
			Object.Object.State="";
			Object.UpdateImage();
			return true;
		}
    }
}
