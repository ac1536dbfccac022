/*
 * Builds Box2D physics for room objects and drives two per-view effects. Rope_init finds or
 * creates named segment objects between a start view and an end view. It then creates bodies for
 * the start, each segment and the end, chains neighbours with motorized revolute joints, and
 * stores a zero-force mouse joint on the end object. Hairdryer switches the dryer's position state
 * and image while it rests, and fades its background sound up while it moves. Showerinit2 reuses
 * or creates a particle emitter subview and starts or stops it from a flag on the object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Common;
using CocosSharp;
using Dictionaries;
using ExtensionMethods;
using Localization;
using GameItems;
using Collections2;
using Randomness;
namespace BriroVia
{
    internal partial class Animations {
        /// <summary>
        /// Returns false only when no segment exists after creation or the first segment has no
        /// view in the room. Every other path wires the joints and returns true, whether or not a
        /// hook is found.
        /// </summary>
        public static bool Rope_init(ObjectView rope_start,ObjectView rope_end) {
            var room=rope_start.RoomView;
            var rope_name=rope_end.Object.Name+ResourceStrings.DecryptResourceString(18258);
            var rope_objs=rope_start.Object.Room.ObjectsByName(rope_name);
            var holder=rope_start.Object.Held_by;
            var place=holder==null?null:holder.WhereHolding(rope_start.Object);
            // When the start object is held, segments come from the objects on the holder's place
            // rather than from a room-wide name search, with the start and end objects taken out.
            if (place!=null) {
                var on=rope_start.Object.Held_by.GetObjectsOn(place);
                ObjectList list;
                // GetObjectsOn can yield a single object instead of a list, so that case is logged
                // and wrapped in a one-item list.
                if (on is DHObject) {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(18270)+rope_start.Object.Held_by.Name+ResourceStrings.DecryptResourceString(18320)+place+ResourceStrings.DecryptResourceString(18336)+((DHObject)on).Name);
                    list=new ObjectList(1);
                    list.Add(on);
                } else
                    list=(ObjectList)on;
                rope_objs=new List<DHObject>();
                foreach (DHObject o in list)
                    rope_objs.Add(o);
                rope_objs.Remove(rope_start.Object);
                rope_objs.Remove(rope_end.Object);
            }
            int count=(int)rope_start.Object.Value(ResourceStrings.DecryptResourceString(18358));
            var image=rope_start.Object.String(ResourceStrings.DecryptResourceString(18378));
            if (image==null)
                image=rope_start.Object.String(ResourceStrings.DecryptResourceString(5206));
            // With fewer than two default resources and one specific image, a substitute image is
            // used and the segment count halved, e.g. 20 segments become 10.
            if (GameData.ResourceCache.GetDefaultCount()<2 && image.IsEqualToString(ResourceStrings.DecryptResourceString(18390))) {
                image=ResourceStrings.DecryptResourceString(18422);
                count/=2;
            }
            //Now we need to create the rope
            if (rope_objs.Count==0) {
                var init=new PropertyBag();
                init.SetObjectForKey(rope_name,ResourceStrings.DecryptResourceString(14232));
                init.SetValueForKey(ValueFactory.FromLong(0L),ResourceStrings.DecryptResourceString(5290));
                init.SetValueForKey(ValueFactory.FromLong(0L),ResourceStrings.DecryptResourceString(5296));
                init.SetValueForKey(ValueFactory.FromBool(true),ResourceStrings.DecryptResourceString(5090));
                init.SetValueForKey(ValueFactory.FromBool(true),ResourceStrings.DecryptResourceString(18442));
                init.SetValueForKey(ValueFactory.FromBool(true),ResourceStrings.DecryptResourceString(18482));
                init.SetObjectForKey(image,ResourceStrings.DecryptResourceString(5206));
                // Segments record the end object's Uid only when it has one.
                if (rope_end.Object.Uid!=null) {
                    init.SetObjectForKey(ResourceStrings.DecryptResourceString(18512),ResourceStrings.DecryptResourceString(11404));
                    init.SetObjectForKey(rope_end.Object.Uid,ResourceStrings.DecryptResourceString(18236));
                }
                // Each new segment starts hidden. When held, it is also put on the holder's place
                // and given a non-interactive view in the start view's superview.
                for (int i=0;i<count;i++) {
                    var ob=new DHObject(init,rope_start.Object.Room);
                    ob.Hidden=true;
                    rope_start.Object.Room.AddObject(ob);
                    if (place!=null) {
                        rope_start.Object.Held_by.HoldOn(ob,place);
                        var v3=new ObjectView(ob);
                        rope_start.GetSuperview().AddSubview(v3);
                        v3.InteractionsDisabled=true;
                    }
                    rope_objs.Add(ob);
                }
                // Held segments are refreshed through the start object and the holder's own
                // holder. Otherwise the room rebuilds its object views.
                if (place!=null) {
                    rope_start.Object.Updated();
                    var d=rope_start.Object.Held_by.Held_by;
                    if (d!=null)
                        Game.RoomLayer.Instance.QueueObject(d);
                } else
                    room.UpdateObjectViews();
            }

            if (rope_objs.Count==0 || room.FindViewForObject(rope_objs[0])==null) {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(18534));
                return false;
            }
            // Putting the start at index 0 lets the loop below join each segment i to the view of
            // item i-1.
            rope_objs.Insert(0,rope_start.Object);
            room.CreateBody(rope_start);
            rope_start.B2Body.SetType(b2BodyType.b2_staticBody);
            // Category 1 with mask 2 lets the start collide only with category-2 fixtures, such as
            // the hook configured at the end.
            for (var it=rope_start.B2Body.FixtureList;it!=null;it=it.Next) {
                b2Filter f=new b2Filter();
                f.maskBits=2;
                f.categoryBits=1;
                it.SetFilterData(f);
            }
            // This value becomes the maximum motor torque of every rope joint.
            float n=rope_start.Object.Value(ResourceStrings.DecryptResourceString(18580));

            ObjectView view=rope_start;
            for (int i=1;i<rope_objs.Count;i++) {
                ObjectView o;
                if (place==null)
                    o=room.FindViewForObject(rope_objs[i]);
                else {
                    o=((ObjectView)rope_start.GetSuperview()).FindObjectView(rope_objs[i]);
                    // Held segments are placed at a fixed point before their bodies are created.
                    o.Object.Center=new CCPoint(80,800);
                    o.ApplyPosition(o.Object.Center);
                }
                // Squares the segment height times the chain length, which includes the start. For
                // height 10 and 5 items that gives 50*50 = 2500. It is rewritten on every pass, so
                // the last segment's value stays.
                var zaza=(int)(o.Object.Height * rope_objs.Count * (o.Object.Height * rope_objs.Count));
                rope_start.Object.ValueValue(ResourceStrings.DecryptResourceString(18596),(double)zaza);
                o.Object.Depth=600;
                o.InteractionsDisabled=true;
                room.CreateBody(o);
                // Unrotated segments are moved onto the start body's position, so the chain begins
                // stacked there and the joints pull it into shape.
                if (o.Object.Rotation==0) {
                    var pos=rope_start.B2Body.Position;
                    o.B2Body.SetTransform(new b2Vec2(pos.x,pos.y),0);
                }
                b2RevoluteJointDef def=new b2RevoluteJointDef();
                def.BodyA=o.B2Body;
                def.BodyB=view.B2Body;
                def.CollideConnected=false;
                // Anchors sit 3 pixels short of the bottom of the previous body and the top of
                // this one. The division by 90 converts pixels to physics units.
                def.localAnchorB.Set(0,-(view.Object.Height-3)/2/(float)90);
                def.localAnchorA.Set(0,(o.Object.Height-3)/2/(float)90);
                // The motor speed is not set, so the motor resists rotation at the joint up to
                // torque n instead of driving it.
                def.enableMotor=true;
                def.maxMotorTorque=n;
                rope_start.B2Body.World.CreateJoint(def);
                view=o;
                // Segments share the start's filter, so they never collide with each other or the
                // start, only with category-2 fixtures. High friction, low bounce and linear
                // damping keep the chain from swinging freely.
                for (var it2=o.B2Body.FixtureList;it2!=null;it2=it2.Next) {
                    var filter=new b2Filter();
                    filter.maskBits=2;
                    filter.categoryBits=1;
                    it2.SetFilterData(filter);
                    it2.Friction=0.9f;
                    it2.Restitution=0.1f;
                }
                o.B2Body.LinearDamping=1;
            }

            room.CreateBody(rope_end);
            b2RevoluteJointDef joint_def=new b2RevoluteJointDef();
            joint_def.BodyA=rope_end.B2Body;
            joint_def.BodyB=view.B2Body;
            joint_def.CollideConnected=false;
            joint_def.localAnchorB.Set(0,-(view.Object.Height-3)/2/(float)90);
            float width=rope_end.Object.Value(ResourceStrings.DecryptResourceString(18604));
            float height=rope_end.Object.Value(ResourceStrings.DecryptResourceString(18626));
            // A zero height value means no anchor was configured, so one is derived from the end
            // object's size. For example, width 50 and height 40 give (23.5, 14), i.e. anchor
            // (-0.261, -0.156).
            if (height==0) {
                width=(rope_end.Object.Width-3)/2;
                height=(rope_end.Object.Height-12)/2;
            }
            joint_def.localAnchorA.Set(-width/90,-height/90);
            joint_def.enableMotor=true;
            joint_def.maxMotorTorque=n;
            rope_start.B2Body.World.CreateJoint(joint_def);
            var body_def=new b2BodyDef();
            b2World world=rope_end.B2Body.World;
            var ground=world.CreateBody(body_def);
            // The mouse joint binds the end to a fresh empty ground body at its current position.
            // With maxForce 0 it applies no force until that is raised. It is kept on the end
            // object under a temp key.
            b2MouseJointDef mjdef=new b2MouseJointDef();
            mjdef.BodyA = ground;
            mjdef.BodyB = rope_end.B2Body;
            mjdef.target.Set(rope_end.B2Body.Position.x,rope_end.B2Body.Position.y);
            mjdef.maxForce=0;
            mjdef.frequencyHz=60;
            var mouseJoint_b22 = (b2MouseJoint)world.CreateJoint(mjdef);
            rope_end.Object.TempObject(ResourceStrings.DecryptResourceString(15312),mouseJoint_b22);

            // The hook is optional. Without one, the rope is finished.
            var hook=room.GetViewByName(rope_start.Object.String(ResourceStrings.DecryptResourceString(18648)));
            if (hook==null)
                return true;
            room.CreateBody(hook);
            hook.B2Body.SetType(b2BodyType.b2_staticBody);
            // A static, high-friction hook in category 2 with a full mask is the only thing the
            // rope fixtures collide with.
            for (var it2=hook.B2Body.FixtureList;it2!=null;it2=it2.Next) {
                it2.Friction=100;
                var wb=new b2Filter();
                wb.categoryBits=2;
                wb.maskBits=0xFFFF;
                it2.SetFilterData(wb);
            }
            return true;
        }
        
        /// <summary>
        /// Does nothing while the dryer is held.
        /// </summary>
        public static void Hairdryer(ObjectView dryer) {
            if (dryer.Object.Held)
                return;
            if (!dryer.Object.Moving) {
                // At rest, the state depends on which side of x = 380 the dryer sits, and the
                // image is refreshed to match.
                if (!(dryer.GetPositionValue().X<380))
                    dryer.Object.Position_state=ResourceStrings.DecryptResourceString(5942);
                else
                    dryer.Object.Position_state="";
                dryer.UpdateImage();
                
                return;
            }
            if (dryer.BackgroundSound==null)
                return;
            var sound = dryer.BackgroundSound;
            // While moving, volume rises 0.04 per call as long as it is below 1, about 25 calls
            // from silence. The last step can pass 1.
            if (sound.GetVolume()<1)
                sound.SetVolume(sound.GetVolume()+0.04f);
        }
        
        public static void Showerinit2(ObjectView view) {
            // Mirrors the view horizontally on every call.
            view.ScaleX=-1;
            var room=view;
            ParticleEmitter names=null;
            // Reuses an existing emitter subview, keeping the last one found, so repeated calls do
            // not stack emitters.
            foreach(Nodes.UiView arg in room.GetSubviewList()) {
                if (arg is ParticleEmitter) {
                    names=(ParticleEmitter)arg;
                }
            }
            if (names==null) {
                names=new ParticleEmitter(CGRect.Make(-90,-166,350,380));
                room.AddSubview(names);
                // Only a new emitter is started here, with larger settings (60, 3.0) when the
                // default resource count is nonzero and smaller ones (10, 0.5) otherwise.
                if (GameData.ResourceCache.GetDefaultCount()!=0) {
                    names.StartAtParticle(new CCPoint(10,10),typeof(ParticleView), 60, 3.0f, ResourceStrings.DecryptResourceString(14404));
                }
                else {
                    names.StartAtParticle(new CCPoint(10,10),typeof(ParticleView), 10, 0.5f, ResourceStrings.DecryptResourceString(14404));
                }
            }
            // The object's flag decides on each call whether the emitter runs or stops.
            if (!room.Object.Bool(ResourceStrings.DecryptResourceString(12152))) {
                names.Stop();
                return;
            }
            names.Start();
        }


    }
}
