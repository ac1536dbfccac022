/*
 * Holds static animation handlers that act on room objects and views: an announcement player, a
 * seesaw built on Box2D, a drinking-fountain particle setup, a no-op and a horizontal flip.
 * Play_announcement reads the current ResourceCache's float samples, scales them by the mic's
 * "value", adds two decaying echoes, writes 16-bit PCM into a ring buffer, then saves a WAV in the
 * app cache directory and plays it through MediaPlayer. The seesaw handlers share state through
 * the object's TempObject slots. Seesaw_init must run first to create the joint, footholds and
 * child views, which Seesaw then reads on each update. MPC_seesaw freezes the body, and Seesaw
 * makes it dynamic again.
 */
using System;
using System.IO;
using Android.Media;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using CocosSharp;
using NAudio.Wave;
using RainParticles;
using Randomness;
using GameData;
using RingBuffers;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Play_announcement(DHObject mic)
        {
            // Caching is resumed before GetCurrent so the cache read below is the active one; the
            // log name joins "ann" with the mic value.
            ResourceCache.ResumeCaching();
            ResourceCache data = ResourceCache.GetCurrent();
            string filename = "ann";
            AppUtilities.InitializeLogging(filename + mic.Value("value").ToString());

            // The divisor for every source sample is twelve times the mic value, so a value of 1
            // divides samples by 12.
            float volume = mic.Value("value") * 12;

            float[] newsound = new float[(int)data.GetFloatSequence().GetCount()];
            data.GetFloatSequence().Read(newsound);

            // These zeroed bytes are written first as leading silence: two seconds' worth when
            // GetPriority is the sample rate, at 2 bytes per sample per channel.
            byte[] rightdata = new byte[2 * data.GetPriority() * data.GetBufferCount() * 2];

            // The capacity is the silence length plus ten more sample-channel units per
            // sample-rate unit, so the echo tail written below has room.
            RingBuffer<byte> wav = new RingBuffer<byte>((uint)(data.GetPriority() * data.GetBufferCount() * 10 + rightdata.Length));
            wav.WriteRange(rightdata);

            int length = newsound.Length;
            int frame = 0;
            // The echo delay in samples scales with GetPriority; at 44100 it is 10000, and at
            // 22050 it is 5000.
            int delay = 10000 * data.GetPriority() / 44100;

            float current_sum;
            byte[] bytes;
            int i = 0;
            // The loop runs past the source by two delays per channel so that both echoes of the
            // last samples are written out.
            while (i < newsound.Length + delay * 2 * data.GetBufferCount())
            {
                for (int channel = 0; channel < data.GetBufferCount(); ++channel)
                {
                    if (i < length)
                    {
                        // Each source sample is scaled down in place, so the echo reads below at i
                        // - delay pick up values that were already scaled.
                        float s = newsound[i] / volume;
                        current_sum = s * 4;
                        newsound[i] = s;
                    }
                    else
                    {
                        current_sum = 0;
                    }
                    // The first echo adds the sample one delay back at full weight, and the second
                    // adds the sample two delays back at half weight; the checks keep both indexes
                    // inside the array.
                    if (i - delay > 0 && i - delay < length)
                    {
                        current_sum += newsound[i - delay];
                    }
                    if (i - delay - delay > 0 && i - delay - delay < length)
                    {
                        current_sum += newsound[i - delay - delay] / 2;
                    }

                    // The mixed float is mapped to a 16-bit sample by multiplying by 32768, so 0.5
                    // becomes 16384.
                    short writes = (short)(current_sum * 32768);
                    bytes = BitConverter.GetBytes(writes);
                    wav.WriteRange(bytes); // place a short directly into the buffer

                    ++i;
                }

                // On every sixth pass of the outer loop the index steps back by one, so that
                // sample index is processed again on the next pass.
                if (frame <= 4)
                {
                    ++frame;
                }
                else
                {
                    frame = 0;
                    --i;
                }
            }

            // The whole ring buffer is drained, so the output holds the leading silence followed
            // by the mixed samples.
            byte[] output = new byte[(int)wav.GetCount()];
            wav.Read(output);

            Java.IO.File cacheDir = Android.App.Application.Context.CacheDir;
            FileStream fs = System.IO.File.Open(cacheDir.AbsolutePath + @"/temp.wav", FileMode.Create);
            // The format header takes GetPriority as the sample rate and GetBufferCount as the
            // channel count; the byte rate is rate × channels × 2, and the block align is channels
            // × 2 for 16-bit samples.
            using (var writer = new WaveFileWriter(fs, WaveFormat.CreateCustomFormat(
                    WaveFormatEncoding.Pcm,
                    data.GetPriority(), data.GetBufferCount(),
                    data.GetPriority() * data.GetBufferCount() * 2, data.GetBufferCount() * 2,
                    16)))
            {
                writer.Write(output, 0, output.Length);
            }
            fs.Close();

            MediaPlayer player = new MediaPlayer();
            // The player releases itself once playback completes; no other reference to it is
            // kept.
            player.Completion += (sender, e) => player.Release();
            player.SetDataSource(cacheDir.AbsolutePath + @"/temp.wav");
            player.Prepare();
            player.Start();
        }

        public static void Seesaw_init(ObjectView seesaw)
        {
            // The arm and overlay views are kept in TempObject slots because Seesaw reads them by
            // these keys on every update.
            seesaw.Object.TempObject("arm", seesaw.RoomView.GetObject("blue_prod008_seesaw_02"));
            seesaw.Object.TempObject("overlay", seesaw.RoomView.GetObject("bluetex076"));
            seesaw.RoomView.RemoveSubview(seesaw);

            ObjectView plank = (ObjectView)seesaw.RoomView.GetObject("blue_prod008_seesaw_01");
            seesaw.RoomView.RemoveSubview(plank);

            // The plank becomes a static body, so this revolute joint pins the seesaw to it; the
            // anchors are 0.2 and 0.55 up from each body's origin, and the angle bounds are ±0.436
            // rad, about 25 degrees.
            b2RevoluteJointDef jointdef = new b2RevoluteJointDef();
            jointdef.BodyA = seesaw.B2Body;
            jointdef.BodyB = plank.B2Body;
            jointdef.CollideConnected = false;
            jointdef.localAnchorA.Set(0, .2f);
            jointdef.localAnchorB.Set(0, .55f);
            jointdef.lowerAngle = -0.43633232f;
            jointdef.upperAngle = 0.43633232f;
            jointdef.maxMotorTorque = 20;
            seesaw.B2Body.World.CreateJoint(jointdef);
            plank.B2Body.SetType(b2BodyType.b2_staticBody);

            // Sleeping is turned off so the body keeps simulating when Seesaw later changes the
            // foothold densities without any contact event.
            seesaw.B2Body.SetSleepingAllowed(false);

            // These two 0.5 × 0.5 boxes sit at x = ±1 and start at density 0; Seesaw later gives
            // them the riders' weight, and that weight tips the body.
            b2FixtureDef rightouterfixture = new b2FixtureDef();
            b2PolygonShape rightoutershape = new b2PolygonShape();
            rightoutershape.SetAsBox(.25f, .25f, new b2Vec2(1, .5f), 0);
            rightouterfixture.shape = rightoutershape;
            rightouterfixture.friction = 1f;
            rightouterfixture.restitution = 0f;
            rightouterfixture.density = 0f;
            b2Fixture rightfixture = seesaw.B2Body.CreateFixture(rightouterfixture);

            b2FixtureDef leftouterfixture = new b2FixtureDef();
            b2PolygonShape leftoutershape = new b2PolygonShape();
            leftoutershape.SetAsBox(.25f, .25f, new b2Vec2(-1, .5f), 0);
            leftouterfixture.shape = leftoutershape;
            leftouterfixture.friction = 1f;
            leftouterfixture.restitution = 0f;
            leftouterfixture.density = 0f;
            b2Fixture leftfixture = seesaw.B2Body.CreateFixture(leftouterfixture);
            seesaw.Object.TempObject("left_foothold", leftfixture);
            seesaw.Object.TempObject("right_foothold", rightfixture);

            // This static edge runs under the seesaw's bottom, 65 units lower; pixel values are
            // divided by 90 and Y is flipped against Room.Infinity().
            b2BodyDef bodydef = new b2BodyDef();
            bodydef.position.Set(0, 0);
            b2Body foothold = seesaw.B2Body.World.CreateBody(bodydef);

            b2EdgeShape shape = new b2EdgeShape();
            shape.Set(new b2Vec2((seesaw.Object.Center.X - seesaw.Object.Width / 2) / 90, ((seesaw.Object.Room.Infinity() - (seesaw.Object.Center.Y + seesaw.Object.Height / 2 + 65)) / 90)), new b2Vec2((seesaw.Object.Center.X + seesaw.Object.Width / 2) / 90, ((seesaw.Object.Room.Infinity() - (seesaw.Object.Center.Y + seesaw.Object.Height / 2 + 65)) / 90)));
            foothold.CreateFixture(shape, 0);

            ObjectView support = (ObjectView)seesaw.RoomView.GetObject("blue_prod008_seesaw_support_02");
            seesaw.Object.TempObject("support", support);
            seesaw.AddSubview(support);

            // The support view is placed at the right end of the seesaw and the arm view at the
            // left, both 5 units in from the edge at height 55.
            support.Object.Center = new CCPoint(seesaw.Object.Width - support.Object.Width / 2 - 5, 55);
            support.ApplyPosition(support.Object.Center);

            ObjectView arm = (ObjectView)seesaw.RoomView.GetObject("blue_prod008_seesaw_02");
            seesaw.Object.TempObject("kid_on_arm", arm);
            seesaw.AddSubview(arm);

            arm.Object.Center = new CCPoint(arm.Object.Width / 2 + 5, 55);
            arm.ApplyPosition(arm.Object.Center);
        }

        public static void MPC_seesaw(ObjectView seesaw)
        {
            // This freezes the seesaw in place; Seesaw undoes both settings.
            seesaw.B2Body.SetFixedRotation(true);
            seesaw.B2Body.SetType(b2BodyType.b2_staticBody);
        }

        public static void Seesaw(ObjectView seesaw)
        {
            seesaw.B2Body.SetType(b2BodyType.b2_dynamicBody);
            seesaw.B2Body.SetFixedRotation(false);

            // Definitions
            b2Fixture leftFoothold = (b2Fixture)seesaw.Object.TempObject("left_foothold");
            b2Fixture rightFoothold = (b2Fixture)seesaw.Object.TempObject("right_foothold");
            ObjectView kidOnArm = seesaw.Object.TempObject("kid_on_arm") as ObjectView;
            ObjectView support = seesaw.Object.TempObject("support") as ObjectView;
            ObjectView arm = seesaw.Object.TempObject("arm") as ObjectView;
            ObjectView overlay = seesaw.Object.TempObject("overlay") as ObjectView;

            // The arm and overlay fade against each other by the offset between the two views: at
            // Y 0 the arm is fully opaque, and at Y 200 the overlay is.
            CCPoint localPoint = arm.ConvertPointBetweenViews(new CCPoint(0, 0), kidOnArm);
            arm.SetOpacityValue(1 - localPoint.Y / 100);
            overlay.SetOpacityValue(1 - (200 - localPoint.Y) / 100);

            DHObject kidObject;
            float totalWeight;
            bool changed = false;

            float density = leftFoothold.Density;
            // A rider on the left view sets the left foothold's density to twice its total weight,
            // so a weight of 15 gives 30; with no rider the density goes to 0.
            if ((kidObject = kidOnArm.Object.GetObjectOn("Seesaw")) != null)
            {
                totalWeight = kidObject.TotalWeight() * 2;
                kidObject.StringValue("pose", "seesaw");
            }
            else
            {
                totalWeight = 0;
            }

            if (density != totalWeight)
            {
                changed = true;
                leftFoothold.Density = totalWeight;
                // Only a gain in weight nudges the spin, +1 on the left and -1 on the right, so
                // the seesaw starts tipping toward the heavier side.
                if (density < totalWeight)
                {
                    seesaw.B2Body.AngularVelocity += 1;
                }
            }

            density = rightFoothold.Density;
            if ((kidObject = support.Object.GetObjectOn("Seesaw")) != null)
            {
                totalWeight = kidObject.TotalWeight() * 2;
                kidObject.StringValue("pose", "seesaw");
            }
            else
            {
                totalWeight = 0;
            }

            if (density != totalWeight)
            {
                changed = true;
                rightFoothold.Density = totalWeight;
                if (density < totalWeight)
                {
                    seesaw.B2Body.AngularVelocity -= 1;
                }
            }

            if (changed)
            {
                // Box2D does not recompute body mass when a fixture's density changes, so this
                // call is needed for the new weights to take effect.
                seesaw.B2Body.ResetMassData();
            }

            seesaw.Object.ValueValue("rotation", (double)seesaw.GetRotationValue());
        }

        public static void Drinking_fountain_init(ObjectView view)
        {
            ParticleEmitter emitter = null;
            // If there are several ParticleEmitter subviews, the last one in the list is reused; a
            // new emitter is created only when there is none.
            foreach (CCNode node in view.GetSubviewList())
            {
                if (node is ParticleEmitter)
                {
                    emitter = (ParticleEmitter)node;
                }
            }

            if (emitter == null)
            {
                emitter = new ParticleEmitter(view.GetContentRect());
                view.AddSubview(emitter);
            }

            // Emission starts 1 unit from the left edge and 5 below the top of the content rect,
            // using RainParticle and the "water" tag.
            emitter.StartAtParticle(new CCPoint(1, view.GetContentRect().Size.Height - 5), typeof(RainParticle), 20, 0.5f, "water");
        }

        /// <summary>
        /// This empty handler is for objects that need no animation.
        /// </summary>
        public static void Nothing(ObjectView view)
        {
        }

        public static void Reverse(ObjectView view)
        {
            // A negative X scale mirrors the view horizontally.
            view.ScaleX = -1f;
        }
    }
}
