/*
 * Static animation handlers that each take an ObjectView, change its visual effects and keep the
 * object's open flag under R.ConstIsOpen in step with what is shown. Several handlers first scan
 * the view's children for an existing emitter or draw node and create one only when none is found,
 * so repeated calls reuse it. Ic_slurpee relies on Ic_slurpee_init having added its emitter.
 * Ic_slurpee_fill passes each movable cup that overlaps an open dispenser to Ic_slurpee_fillFrom.
 */
using System;
using CocosSharp;
using PolygonDrawing;
using ParticleLabels;

namespace BriroVia
{
    partial class Animations
    {
        public static void Lamp(ObjectView objectView)
        {
            var lamp = objectView.RoomView.ObjView(R.ObjLampname);
            
            // Flips the stored flag, so the reads below see the new value.
            lamp.Object.BoolValue(R.ConstIsOpen, !lamp.Object.Bool(R.ConstIsOpen));
            
            // A closed lamp gets an empty state and an open one gets R.ObjLampname5, which
            // UpdateImage then draws.
            if (!lamp.Object.Bool(R.ConstIsOpen)) lamp.Object.State = "";
            else lamp.Object.State = R.ObjLampname5;
            
            lamp.UpdateImage();
        }
        public static void Fishfood(ObjectView view)
        {
            var fishbowl = view;

            ParticleEmitter e = null;
            
            // If several emitters are present, the last one found is used.
            foreach (var emitter in fishbowl.GetSubviewList()) if (emitter is ParticleEmitter) e = emitter as ParticleEmitter;

            if (e == null)
            {
                e = new ParticleEmitter(fishbowl.GetContentRect());
                fishbowl.AddSubview(e);
                e.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 5, 5f, null);
            }
            // The open flag is cleared on every call, whether the emitter was just made or reused.
            fishbowl.Object.BoolValue(R.ConstIsOpen, false);
        }
        public static void Ic_slurpee_cup(ObjectView view)
        {
            var val = view.Object.Value(R.SlurpeeLevel);
            // An empty cup is left untouched, so no draw node is created for it.
            if (val == 0) return;

            PolygonDrawNode draw = null;
            foreach (var child in view.Children) if (child is PolygonDrawNode) draw = child as PolygonDrawNode;
            if (draw == null)
            {
                draw = new PolygonDrawNode(view.GetContentRect());
                view.AddChildNode(draw);
            }

            // At level 110 the scale is 1, putting the top edge at y 18 with corners at x 12 and
            // -12.
            var scale = val/110;
            
            draw.SetPoints(new CCPoint[]{new CCPoint(-6,-18),new CCPoint(8,-18),
                new CCPoint(8+4*scale,-18+36*scale),new CCPoint(-6-6*scale,-18+36*scale)});
            // The fill colour is the inverse of the stored red, green and blue values, at 0.9
            // alpha.
            draw.SetFillColor(new CCColor4F(1-view.Object.Value(R.Red),1-view.Object.Value(R.Green),1-view.Object.Value(R.Blue),0.9f));
        } 
        public static void Ic_slurpee(ObjectView view)
        {
            ParticleEmitter emitter = null;
            
            foreach (var child in view.GetSubviewList())
                if (child is ParticleEmitter)
                {
                    emitter = child as ParticleEmitter;
                }
            
            // Toggles the emitter and the open flag together, so they always match.
            if (emitter.Stopped())
            {
                view.Object.BoolValue(R.ConstIsOpen, true);
                emitter.Start();
            }
            else
            {
                emitter.Stop();
                view.Object.BoolValue(R.ConstIsOpen, false);
            }
            
        }
        public static void Ic_slurpee_init(ObjectView view)
        {
            ParticleEmitter emitter = null;
            foreach(var child in view.GetSubviewList()) if (child is ParticleEmitter) { emitter = child as ParticleEmitter; }
            if (emitter == null)
            {
                // The emitter covers a band half the object's height, starting at its vertical
                // midpoint.
                emitter = new ParticleEmitter(CGRect.Make(0, view.Object.Height / 2, view.Object.Width, view.Object.Height / 2));
                view.AddSubview(emitter);
                emitter.StartAtParticle(new CCPoint(view.Object.Width / 2, 0), typeof(TextDropParticle), 10, 1, R.UiWhite);
            }

            // Matches the emitter to the stored flag, so a view rebuilt from saved state resumes
            // pouring.
            if (view.Object.Bool(R.ConstIsOpen))
            {
                emitter.Start();
            }
            else
            {
                emitter.Stop();
            }
        }
        public static void Ic_slurpee_fill(ObjectView shower)
        {
            // Only an open dispenser fills cups.
            if (!shower.Object.Bool(R.ConstIsOpen)) return;
            foreach (var o in shower.RoomView.GetSubviewList())
            {
                if (shower == o) continue;
                // This cast requires every other subview of the room to be an ObjectView.
                ObjectView view = (ObjectView) o;
                ObjectView testView = shower;
                if (!view.Object.Movable) continue;
                if (!view.Object.IsType(R.ObjIc_slurpee_cup_name)) continue;

                // Moves the cup's frame into the dispenser's superview coordinates so both
                // rectangles are compared in one space.
                if (CGRect.IntersectsRect(
                    testView.GetSuperview().ConvertRectToView(view.GetFrameRect(), view.GetSuperview()),
                    testView.GetFrameRect()))
                {
                    Ic_slurpee_fillFrom(view, testView);
                }
            }
        }
    }
}
