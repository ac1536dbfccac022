/*
 * Lays out the objects held by a holder in a scene: every method takes the holder's ObjectView and
 * adjusts the views of what it holds, using either its subview list or the objects its DHObject
 * reports through GetObjectsOn or Holding. The usual pattern writes the model's Center, then
 * pushes it to the view with UpdatePosition or ApplyPosition; some methods do it the other way
 * round, calling ApplyPosition first and copying GetPositionValue back into Center so model and
 * view agree. Where a state string changes, UpdateImage follows so the picture matches. The stack
 * layouts skip objects that are Moving, compute an offset from the loop index, and turn off touch
 * on every placed view except the last one. Several methods only forward to another: Bagshadow,
 * Food2 to Foodegg, Onplate, Toaster2 and Bandages.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using Randomness;
using Localization;
namespace BriroVia{
internal class Holders{
/// <summary>
/// Stacks the objects on "Saucer" beneath the cone in list order, with no check for Moving. The
/// downward gap after an item depends on that item's own state: 5, 8 or otherwise 13.
/// </summary>
public static void Cone (ObjectView cone){
var ar=cone.Object.GetObjectsOn("Saucer");
int h=0; 
for (int t=0;t<ar.Count;t++){
var o=(DHObject)ar[t];
var v=cone.FindObjectView(o);
// h holds the total gap of the items before this one. For example, if item 0 matches the first
// state, it sits at (13,2) and item 1 sits at (13,-3).
o.Center = new CCPoint(13,2-h);
if(o.State.IsEqualToString(ResourceStrings.DecryptResourceString(22518))){h+=5;}else
if(o.State.IsEqualToString(ResourceStrings.DecryptResourceString(23050))){h+=8;}else
h+=13;
v.ApplyPosition(o.Center);
// Depth rises by 10 per index, and each view is also brought to the front of its superview in loop
// order.
v.attachment.SetDepth(t*10);
v.GetSuperview().BringSubviewToFront(v);
}
}
/// <summary>
/// Hides gumball-state views and turns off their touch. The 0.5 horizontal scale is applied to
/// every non-null subview, hidden ones included.
/// </summary>
public static void Gumball (ObjectView holder){
foreach (ObjectView p in holder.GetSubviewList()) {
if(p==null)continue;
if(p.Object.State.IsEqualToString("gumball")){
p.SetHidden(true);
p.SetUserInteractionEnabled(false);
}
p.SetScaleXValue(0.5f);
}
}
/// <summary>
/// Moving objects are left where they are. The rest are pinned to (30,36), and the view's resulting
/// position is copied back into the model.
/// </summary>
public static void Toiletroll (ObjectView holder){
foreach (ObjectView p in holder.GetSubviewList()) {
if(p==null||p.Object.Moving)continue;
p.ApplyPosition(new CCPoint(30,36));
p.Object.Center=p.GetPositionValue();
// Position_state is set before UpdateImage so the image is chosen from the "Pole" state.
p.Object.Position_state="Pole";
p.UpdateImage();
}
}
public static void Coneholder (ObjectView coneholder){
var o=coneholder.Object;
// The list is copied so that Moving objects can be removed from it while iterating the original
// list.
var ar=o.GetObjectsOn(ResourceStrings.DecryptResourceString(19260)).Copy();
foreach(DHObject p in o.GetObjectsOn(ResourceStrings.DecryptResourceString(19260))) if(p.Moving) ar.Remove(p);
if(ar.Count==0)return;
ObjectView nv=null;
// a is true when the "Vend" flag is off. In that case index 0 is laid out as well and shifted down
// an extra 7. Otherwise index 0 is left untouched. Either way the first placed item lands at y 13
// (i=0: 20-0-7; i=1: 20-7-0), and each later one is 7 lower.
var a=!o.Bool("Vend");
for (int i=(a?0:1);i<ar.Count;i++) {
var dho=(DHObject)ar[i];
nv=coneholder.FindObjectView(dho);
dho.Center=new CCPoint(14,20-i*7-(a?7:0));
// Uses ApplyPosition with the new center only when more than one item is placed (more than two
// counting the skipped index 0 when Vend is set). Otherwise it uses UpdatePosition.
if(ar.Count>(a?1:2))
	nv.ApplyPosition(dho.Center);
else
	nv.UpdatePosition();
// Depth falls by 10 per index (200, 190, ...), so later items get lower depth values.
nv.attachment.SetDepth(200-i*10);
nv.SetUserInteractionEnabled(false);
dho.State=ResourceStrings.DecryptResourceString(20066);
nv.UpdateImage();
nv.GetSuperview().SendToBack(nv);
}
// The last placed view is the only one of the loop left touchable, and its state is cleared to
// empty. When Vend is set and only one item remains, the loop never runs, nv stays null, and
// nothing changes.
if(nv!=null){
	nv.SetUserInteractionEnabled(true);
	nv.Object.State="";
	nv.UpdateImage();
}
}
/// <summary>
/// Same scheme as Coneholder, keyed on the "tray" flag: x is 50 and y steps down 7 per index. With
/// a true, index 0 goes to y -7 and index 1 to -14. Here depth rises with the index instead of
/// falling.
/// </summary>
public static void Traystack (ObjectView trayholder){
var o=trayholder.Object;
var ar=o.GetObjectsOn("tray").Copy();
foreach(DHObject p in o.GetObjectsOn("tray")) if(p.Moving) ar.Remove(p);
if(ar.Count==0)return;
ObjectView nv=null;
var a=!o.Bool("tray");
for (int i=(a?0:1);i<ar.Count;i++) {
var dho=(DHObject)ar[i];
nv=trayholder.FindObjectView(dho);
dho.Center=new CCPoint(50,-7*i-(a?7:0));
nv.UpdatePosition();
nv.attachment.SetDepth(i*10);
nv.SetUserInteractionEnabled(false);
dho.State=ResourceStrings.DecryptResourceString(20344);
nv.UpdateImage();
nv.GetSuperview().SendToBack(nv);
}
if(nv!=null)
nv.SetUserInteractionEnabled(true);
}
/// <summary>
/// Plates go 4 lower per index at x 28 plus a random remainder.
/// </summary>
public static void Platestack (ObjectView trayholder){
var o=trayholder.Object;
var ar=o.GetObjectsOn(ResourceStrings.DecryptResourceString(20022)).Copy();
foreach(DHObject p in o.GetObjectsOn(ResourceStrings.DecryptResourceString(20022))) if(p.Moving) ar.Remove(p);
if(ar.Count==0)return;
ObjectView nv=null;
for (int i=0;i<ar.Count;i++) {
var dho=(DHObject)ar[i];
nv=trayholder.FindObjectView(dho);
// A new center is drawn only when the plate's y is not already i*-4. So a plate that stays at its
// index keeps its random x across repeated layouts, and only shuffled plates get a new one.
if(dho.Center.Y!=(i*-4)){
dho.Center=new CCPoint(28+AppUtilities.NextRandomNumber()%3, i*-4);
nv.UpdatePosition();
}else{
nv.UpdatePosition();
}
nv.attachment.SetDepth(i*10);
nv.SetUserInteractionEnabled(false);
nv.GetSuperview().SendToBack(nv);
}
// nv is set here, because an empty list returned earlier.
nv.SetUserInteractionEnabled(true);
}
/// <summary>
/// Like Platestack but with a fixed x of 28 and no jitter. Every cup view is also rotated 180.
/// </summary>
public static void Cupstack (ObjectView cupholder){
var o=cupholder.Object;
var ar=o.GetObjectsOn (ResourceStrings.DecryptResourceString(20046)).Copy();
foreach (DHObject p in o.GetObjectsOn(ResourceStrings.DecryptResourceString(20046))) if(p.Moving) ar.Remove(p);
if(ar.Count==0)return;
ObjectView nv=null;
for (int i=0;i<ar.Count;i++) {
var dho=(DHObject)ar[i];
nv=cupholder.FindObjectView(dho);
dho.Center=new CCPoint(28, i*-4);
nv.UpdatePosition();
nv.attachment.SetDepth(i*10);
nv.SetUserInteractionEnabled(false);
nv.GetSuperview().SendToBack(nv);
nv.SetRotationValue(180);
}
nv.SetUserInteractionEnabled(true);
}
/// <summary>
/// Forks are scattered around the holder's horizontal middle: x gets NextRandomNumber()%5-2 added,
/// y is 25 minus NextRandomNumber()%7, and the tilt is NextRandomNumber()%30-15. Unlike the other
/// stacks, earlier forks keep their touch setting; only the last one is set touchable.
/// </summary>
public static void Forkstack (ObjectView cupholder){
var o=cupholder.Object;
var ar=o.GetObjectsOn(ResourceStrings.DecryptResourceString(20084)).Copy();
foreach (DHObject p in o.GetObjectsOn(ResourceStrings.DecryptResourceString(20084)))
{
if(p.Moving){ar.Remove(p);}
}
if(ar.Count==0)return;
ObjectView nv=null;
for (int i=0;i<ar.Count;i++) {
var dho=(DHObject)ar[i];
nv=cupholder.FindObjectView(dho);
dho.Center=new CCPoint(cupholder.Object.Width/2f+AppUtilities.NextRandomNumber()%5-2, 25-AppUtilities.NextRandomNumber()%7);
// The anchor is changed before the position and rotation are applied.
nv.attachment.SetAnchorPoint(new CCPoint(.5f, .8f));
nv.UpdatePosition();
nv.attachment.SetDepth(i*10);
nv.SetRotationValue(AppUtilities.NextRandomNumber()%30-15);
}
nv.SetUserInteractionEnabled(true);
}
/// <summary>
/// Index 0 is never moved, and nothing happens with fewer than two cups.
/// </summary>
public static void Cupholder (ObjectView cone){
var ar=cone.Object.GetObjectsOn("Cup");
if(ar.Count<2)return;
ObjectView nv=null;
// n counts only the cups actually placed, so a Moving cup leaves no gap. With cup 1 moving and cup
// 2 resting, cup 2 goes to (12,5) with depth 210.
int n=1;
for (int i=1;i<ar.Count;i++) {
var dho=(DHObject)ar[i];
if(dho.Moving)continue;
nv=cone.FindObjectView(dho);
dho.Center=new CCPoint(12,n*5);
nv.ApplyPosition(dho.Center);
nv.attachment.SetDepth(200+n*10);
nv.SetUserInteractionEnabled(false);
n++;
}
if(nv!=null)
nv.SetUserInteractionEnabled(true);
}
public static void Conveyer (ObjectView trolley){
foreach(ObjectView subview in trolley.GetSubviewList()){
if(subview==null)continue;
// Depth is Center.Y plus half the height, truncated. A view centered at y 40 that is 30 tall gets
// depth 55.
subview.attachment.SetDepth((int)(subview.Object.Center.Y+subview.Object.Height/2));
}
}
/// <summary>
/// Tilts each "MopStick" held by the bucket, stepping the angle by 20 per matching view. The first
/// gets -19, the second 1, the third 21.
/// </summary>
public static void Bucket (ObjectView bucket){
float y=-19;
foreach (ObjectView view in bucket.GetSubviewList()) {
if(view==null)continue;
// Views not held as "MopStick" are skipped before y advances, so they do not use up an angle.
if(!bucket.Object.Holding.GetAll("MopStick").Contains(view.Object))continue;
view.Object.Center = new CCPoint(bucket.Object.Width/2+3, 0);
// Only the view whose angle is 1 (the second stick) gets depth 10; the others get 0.
if(y==1){
view.attachment.SetDepth(10);
}else{
view.attachment.SetDepth(0);
}
// The angle is applied only when the view has no rotation yet, so a stick that is already tilted
// keeps its angle.
if(view.GetRotationValue()==0){
view.SetRotationValue(y);
}
y+=20;
}
}
/// <summary>
/// Places views held under a single resource type at a fixed spot, with the scale, rotation and
/// depth set here. The model Center is taken from the view after ApplyPosition.
/// </summary>
public static void Cribholder (ObjectView crib){
foreach (ObjectView v in crib.GetSubviewList()) {
if(v==null)continue;
if(!crib.Object.Holding.GetAll(ResourceStrings.DecryptResourceString(33346)).Contains(v.Object))continue;
v.ApplyPosition(new CCPoint(84, 23));
v.Object.Center = v.GetPositionValue();
v.SetScaleXValue (0.8f);
v.SetRotationValue(10);
v.attachment.SetDepth(1);
}
}
/// <summary>
/// Same as Cribholder, with a higher spot, a near-full 0.97 scale and a smaller tilt.
/// </summary>
public static void Cribshelf (ObjectView crib){
foreach (ObjectView v in crib.GetSubviewList()) {
if(v==null)continue;
if(!crib.Object.Holding.GetAll(ResourceStrings.DecryptResourceString(33370)).Contains(v.Object))continue;
v.ApplyPosition(new CCPoint(84, 110));
v.Object.Center = v.GetPositionValue();
v.SetScaleXValue (0.97f);
v.attachment.SetDepth(1);
v.SetRotationValue(5);
}
}
/// <summary>
/// Views held as "Mop" are hidden and parked far off at (3000,3000). The model Center mirrors that,
/// so later layouts start from the parked spot.
/// </summary>
public static void Stash (ObjectView bucket){
foreach (ObjectView view in bucket.GetSubviewList()) {
if(view==null)continue;
if(bucket.Object.Holding.GetAll("Mop").Contains(view.Object)){
view.SetHidden(true);
view.ApplyPosition(new CCPoint(3000, 3000));
view.Object.Center = view.GetPositionValue();
}
}
}
/// <summary>
/// Shares Baghook's layout.
/// </summary>
public static void Bagshadow (ObjectView tray){
Baghook(tray);
}
public static void Baghook (ObjectView hook){
bool isThereABag = false;
bool isBagInUse = false;
// Any object on "Bags" counts as in use. A bag is present only if the first of them is of type
// "Bag".
var ar=hook.Object.GetObjectsOn("Bags");
isBagInUse = ar.Count>0;
if(isBagInUse){
	if(((DHObject)ar[0]).IsType("Bag")){
		isThereABag = true;
	}
}
foreach (ObjectView v in hook.GetSubviewList()) {
	if(v==null)continue;
	// Every subview is scaled and pinned at (9,47) before the name check, so both kinds of view
	// share the spot.
	v.SetScaleXValue(0.9f);
	v.Object.Center = new CCPoint(9, 47);
	v.UpdatePosition();
	// Views whose Name is not the one resource name get depth 1 and nothing else. The named view
	// gets depth 0 and is shown or hidden by opacity.
	if(!v.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(33392))){
		v.attachment.SetDepth(1);
		continue;
	}
	v.attachment.SetDepth(0);
	if(isBagInUse){
		// In use, the named view takes the "Bag" or empty state and fades in over 0.5 s. When
		// nothing is on "Bags", it fades out over 0.1 s.
		v.Object.Position_state = isThereABag ? "Bag" : "";
		v.UpdateImage();
		UiView.Animate(0.5, ()=>{v.SetOpacityValue(1f);});
	}else{
		UiView.Animate(0.1, ()=>{v.SetOpacityValue(0f);});
	}
}
}
public static void Hook (ObjectView hook){
foreach (ObjectView view in hook.GetSubviewList()) {
if(view==null)continue;
// Hangs the view centered across the hook, raised by half its own height plus half the hook's. A
// 20-tall view on a 40-tall hook gets y 30.
view.Object.Center=new CCPoint(hook.Object.Width/2f, view.Object.Height/2f+hook.Object.Height/2f);
view.UpdatePosition();
// One resource type goes to depth 10, so it draws above the other hung items at depth 1.
if(view.Object.IsType (ResourceStrings.DecryptResourceString(31840))){
view.attachment.SetDepth(10);
}else{
view.attachment.SetDepth(1);
}
}
}
public static void Inbox (ObjectView inbox){
// r grows by 3 per non-null view, so the closed items fan down from y 35 to 32, 29 and so on.
int r = 0;
foreach (ObjectView s in inbox.GetSubviewList()) {
if(s==null)continue;
s.Object.Position_state = "Closed";
s.UpdateImage();
s.Object.Center = new CCPoint(38, 35-r);
s.UpdatePosition();
r+=3;
}
}
public static void Phonedock (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view==null)continue;
// Forces the docked view into "Underframe", then places it at a fixed offset below the dock
// origin.
view.Object.Position_state = "Underframe";
view.UpdateImage();
view.Object.Center = new CCPoint(15, -11);
view.UpdatePosition();
}
}
/// <summary>
/// Centers every held view at one fixed point, without touching state or depth.
/// </summary>
public static void Coffeepot (ObjectView dock){
	foreach (ObjectView view in dock.GetSubviewList()) {
		if(view!=null){
			view.Object.Center = new CCPoint(52, 55);
			view.UpdatePosition();
		}
	}
}
public static void Vend (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Centers across the dock, with y equal to the dock height minus 0.8 of half the view height. A
// 100-tall dock holding a 50-tall view gives y 80.
view.Object.Center = new CCPoint ((dock.Object.Width/2), dock.Object.Height-view.Object.Height/2*0.8f);
view.UpdatePosition();
// Besides placing it, marks the model Hidden and stores 0.8 under "perspective".
view.Object.Hidden=true;
view.Object.ValueValue("perspective", 0.8f);
}
}
}
public static void Vendbucket (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Only rotates the views; their positions are not changed.
view.SetRotationValue(90);}
}
}
public static void Fileholder (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
	if(view!=null){
		view.Object.Position_state="Open";
		view.UpdateImage();
		// Centered across the dock with y at half the view's height, the adding of 0 changes
		// nothing, and the image is switched to "Open" first.
		view.Object.Center = new CCPoint(dock.Object.Width/2, view.Object.Height/2+0);
		view.SetScaleXValue (0.9f);
		view.UpdatePosition();
	}
}
}
public static void Fileonbed (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view==null)continue;
// Only "DollBed" views are moved: their x is kept and their y is set to 35.
if(view.Object.IsType("DollBed")){
		view.Object.Center = new CCPoint(view.Object.Center.X, 35);
		view.UpdatePosition();
}
}
}
public static void Carbags (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view==null)continue;
// Scatters each bag from the dock center by NextRandomNumber()%20 across and %12 up, drawing new
// values on every call.
view.Object.Center = new CCPoint((dock.Object.Width/2)+AppUtilities.NextRandomNumber()%20, dock.Object.Height/2+ AppUtilities.NextRandomNumber()%12);
view.UpdatePosition();}
}
public static void Default (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Plain centering used as the fallback layout.
view.Object.Center = new CCPoint((dock.Object.Width/2), dock.Object.Height/2);
view.UpdatePosition();
}
}
}
public static void Defaultbase (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Centered across, with y set so the view's top edge sits at the dock's height value. Onsaucer
// does the same 4 lower.
view.Object.Center = new CCPoint((dock.Object.Width/2), dock.Object.Height - view.Object.Height/2);
view.UpdatePosition();
}
}
}
public static void Onsaucer (ObjectView dock){
	foreach (ObjectView view in dock.GetSubviewList()) {
		if(view!=null){
			{
				view.Object.Center = new CCPoint((dock.Object.Width/2), dock.Object.Height - view.Object.Height/2 - 4);
				view.UpdatePosition();
			}
		}
	}
}
public static void Defaultbehind (ObjectView dock){
	foreach(ObjectView v in dock.GetSubviewList()){
		if(v!=null){
			{
				v.Object.Center = new CCPoint((dock.Object.Width / 2), dock.Object.Height / 2);
				v.UpdatePosition();
				// Same centering as Default, but depth -100 puts the view behind siblings with
				// higher depth.
				v.attachment.SetDepth(-100);
			}
		}
	}
}
public static void Helium (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Centered across the dock at a fixed low y of 5.
view.Object.Center = new CCPoint((dock.Object.Width/2), 5);
view.UpdatePosition();
}
}
}
public static void Pump_holder (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Puts each view on the dock's origin.
view.Object.Center = new CCPoint(0, 0);
view.UpdatePosition();
}
}
}
public static void Phone_holder (ObjectView dock){
foreach(ObjectView view in dock.GetSubviewList()){
if(view==null)continue;
// Sets the center and the resource state, refreshes the image, then applies the position. Payphone
// repeats this with (25,50).
view.Object.Center = new CCPoint(18, 23);
view.Object.Position_state = ResourceStrings.DecryptResourceString(33462);
view.UpdateImage();
view.ApplyPosition(view.Object.Center);
}
}
public static void Payphone (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view==null)continue;
view.Object.Center = new CCPoint(25, 50);
view.Object.Position_state = ResourceStrings.DecryptResourceString(33462);
view.UpdateImage();
view.ApplyPosition(view.Object.Center);
}
}
public static void Fuel_tank (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
        if (view != null) {
            // Same as Pump_holder: every view goes to the origin.
            view.Object.Center = new CCPoint(0, 0);
            view.UpdatePosition();
        }
    }
}
public static void Stethoscope_holder (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Fixed spot (10,35); Otoscope_holder uses the same one.
view.Object.Center = new CCPoint(10, 35);
view.UpdatePosition();
}
}
}
public static void Hospitalbed (ObjectView bed){
foreach (ObjectView view in bed.GetSubviewList()) {
if(view==null)continue;
// x starts at 0, becomes -26 under the "TOP" flag, and then has a numeric model value subtracted.
// yc defaults to 70 and is switched to 15 or 40 by PersonType.
int xc,yc;
yc=70;
xc=0;
if(bed.Object.Bool("TOP"))xc=-26;
xc-=(int)bed.Object.Value(ResourceStrings.DecryptResourceString(33478));
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(16088)))yc=15;
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13392)))yc=40;
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13402)))yc=40;
// Worked example: a bed 100 wide and 60 tall, with TOP set, the value 4 and the default person
// type, gives x 50+16-30 = 36 and y 30+70-10 = 90.
view.Object.Center = new CCPoint(bed.Object.Width/2+16+xc, bed.Object.Height/2+yc-10);
view.SetScaleXValue (0.8f);
view.UpdatePosition();
}
}
public static void Hospitalroombed (ObjectView bed){
foreach (ObjectView view in bed.GetSubviewList()) {
if(view==null)continue;
int yc=70;
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(16088)))yc=15;
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13392)))yc=40;
if(view.Object.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13402)))yc=40;
// Same PersonType heights as Hospitalbed, without the TOP or value shift, at x +6 and scale 0.9.
view.Object.Center=new CCPoint(bed.Object.Width/2+6, bed.Object.Height/2+yc-10);
view.SetScaleXValue (0.9f);
view.UpdatePosition();
}
}
public static void Mixerbowl (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
	if(view!=null){
		// Fixed spot, with the image reset to "Idle" after the move.
		view.Object.Center = new CCPoint(0, 20);
		view.UpdatePosition();
		view.Object.Position_state = "Idle";
		view.UpdateImage();
	}
}
}
public static void Otoscope_holder (ObjectView dock){
foreach (ObjectView view in dock.GetSubviewList()) {
if(view!=null){
// Fixed spot (10,35), matching Stethoscope_holder.
view.Object.Center = new CCPoint(10, 35);
view.UpdatePosition();
}
}
}
public static void Stethoscope_cable (ObjectView stethoscope){
foreach (ObjectView view in stethoscope.GetSubviewList()) {
	if(view!=null){
		// Parks every cable view 500 below the origin.
		view.Object.Center = new CCPoint(0, -500);
		view.ApplyPosition(view.Object.Center);
	}
}
}
public static void Stethoscope (ObjectView stethoscope){
// Resets the stethoscope to "initial" only when it is "at_the_ear" and its holder's PersonType is
// "STETHOSCOPE". held_by is read only when the first condition holds.
if(stethoscope.Object.Position_state.IsEqualToString("at_the_ear")&&stethoscope.Object.held_by.PersonType.IsEqualToString("STETHOSCOPE")){
	stethoscope.Object.Position_state="initial";
	stethoscope.UpdateImage();
}
}
public static void Principaldrawer (ObjectView surface){
foreach (ObjectView view in surface.GetSubviewList()) {
if(view==null)continue;
// The 0.8 scale is started as a 0.1 s animation while the frame is measured right after.
UiView.Animate(0.1, ()=>{view.SetScaleXValue(0.8f);});
// y is half the frame height plus a random remainder of 5, so items sit on the bottom with a
// little jitter.
view.Object.Center = new CCPoint(view.Object.Center.X, view.GetFrameRect().size.Height/2+AppUtilities.NextRandomNumber()%5);
// The check below uses the position converted into the surface's coordinates, taken before the new
// Center is pushed to the view.
CCPoint wp=surface.ConvertPointFromView(view.GetPositionValue(),view.GetSuperview());
// Clamps x so the frame stays between 0 and 15 short of the surface width. With a frame 40 wide
// and wp.X at 10, 10-20 < 0, so x becomes 20.
if(wp.X - view.GetFrameRect().size.Width/2 < 0f){
view.Object.Center = new CCPoint(view.GetFrameRect().size.Width/2, view.Object.Center.Y);
}
if(wp.X + view.GetFrameRect().size.Width/2 > surface.Object.Width-15){
view.Object.Center = new CCPoint(surface.Object.Width-15-view.GetFrameRect().size.Width/2, view.Object.Center.Y);
}
view.UpdatePosition();
view.attachment.SetDepth(1);
}
}
public static void Umbrellas (ObjectView surface){
foreach (ObjectView view in surface.GetSubviewList()) {
		if(view==null)continue;
		view.ApplyPosition(new CCPoint(surface.Object.Width/2, 0));
		view.Object.Center=view.GetPositionValue();
		// The tilt is 190 minus a random remainder of 20, redrawn on every layout.
		view.SetRotationValue(190-AppUtilities.NextRandomNumber()%20);
}
}
public static void Lockersurface (ObjectView surface){
foreach (ObjectView view in surface.GetSubviewList()) {
if(view==null)continue;
view.Object.Position_state = ResourceStrings.DecryptResourceString(20608);
view.UpdateImage();
UiView.Animate(0.1, ()=>{ view.SetScaleXValue(0.8f);});
// y puts the view's top at the surface height, allowing for the 0.8 scale and raised by the view's
// "height" value. x is then clamped to the full surface width, using the frame size.
view.Object.Center = new CCPoint(view.Object.Center.X, surface.Object.Height-view.Object.Height*0.8f/2+view.Object.Value("height"));
CCPoint wp=surface.ConvertPointFromView(view.GetPositionValue(),view.GetSuperview());
if(wp.X-view.GetFrameRect().size.Width/2 < 0){
view.Object.Center = new CCPoint(view.GetFrameRect().Size.Width/2, view.Object.Center.Y);
}
if(wp.X+view.GetFrameRect().Size.Width/2 > surface.Object.Width){
view.Object.Center = new CCPoint(surface.Object.Width-view.GetFrameRect().Size.Width/2, view.Object.Center.Y);
}
view.UpdatePosition();
}
}
public static void Cabinseats (ObjectView cabin){
foreach (UiView v in cabin.GetSubviewList()) {
	if(v is ObjectView){var view=(ObjectView)v;
		// Views marked "assemblage" TOP are removed from the cabin. ApplyPosition still runs on
		// them with their old Center. Every other view is placed at (150,80).
		if(view.Object.String("assemblage").IsEqualToString("TOP")){
			view.RemoveFromSuperview();
		}else{
			view.Object.Center = new CCPoint(150, 80);
		}
		view.ApplyPosition(view.Object.Center);
	}
}
}
public static void Bandages (ObjectView person){
foreach (UiView v in person.GetSubviewList()) {
	// Runs Bandage on each child of one resource type.
	if(v is ObjectView&&((ObjectView)v).Object.IsType(ResourceStrings.DecryptResourceString(29630))){
		Bandage(v as ObjectView);
		}
	}
}
/// <summary>
/// Places a bandage view on the person holding it. It picks an image state and a hand-tuned center
/// from the bandage's "ForFetcher" string, the holder's Position_state, its PersonType and one
/// holder flag.
/// </summary>
public static void Bandage (ObjectView bandage){
bandage.SetHidden(false);
// A bandage that is not held is only unhidden. A holder of any other type clears the state to
// empty.
if(!bandage.Object.IsHeld) return;
if(!bandage.Object.held_by.IsType(ResourceStrings.DecryptResourceString(5042))){
	bandage.Object.Position_state = "";
	bandage.UpdateImage();
	return;
}
bandage.SetScaleXValue(1f);
bandage.attachment.SetDepth(0);
bandage.FindSuperview().SendToBack(bandage);
// The center and state are saved, so that when holding stays true they can be written back after
// the view is placed.
CCPoint center=bandage.Object.Center;
string state=bandage.Object.Position_state.Copy();
bool holding=bandage.ForFetcher;
// holding starts as the view's ForFetcher and is turned off when the bandage also has a holder of
// one resource type.
if(holding&&bandage.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(10768))!=null) holding=false;
DHObject holder = bandage.Object.held_by;
if(bandage.Object.String("ForFetcher").IsEqualToString("BandagePole")){
	// The pole case centers on the midpoint of the holder's "BandagePole" rect, offset by (3,30).
	// The bandage is hidden while the holder is in either of two states.
	bandage.Object.Center = new CCPoint(CGRect.GetMidX(holder.GetRectFor("BandagePole").GetRect())+3, CGRect.GetMidY(holder.GetRectFor("BandagePole").GetRect())+30);
	bandage.Object.Position_state = ResourceStrings.DecryptResourceString(33574);
	bandage.ApplyPosition(bandage.Object.Center);
	bandage.UpdateImage();
	if(holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13778))||holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(29558)))
		bandage.SetHidden(true);
	return;
}
string per=holder.PersonType;
// The same holder flag that scales the view to 0.85 also picks the second set of coordinates in
// the branches below.
if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.SetScaleXValue(0.85f);
if(bandage.Object.String("ForFetcher").IsEqualToString(ResourceStrings.DecryptResourceString(33610))){
	// The null check comes first, so a null holder state takes this first branch and the later
	// IsEqualToString calls never see null.
	if(holding||holder.Position_state==null||holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(5942))||holder.Position_state.IsEqualToString("")||holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26266))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33628);
		bandage.UpdateImage();
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(33, 119);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(40, 146);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(38, 129);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(44, 146);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(34, 120);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(33, 103);
		}
	}else if(holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13414))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33662);
		bandage.UpdateImage();
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(52, 121);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(59, 145);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(49, 131);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(54, 148);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(37, 117);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(32, 107);
		}
	}else if(holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13362))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33692);
		bandage.UpdateImage();
		bandage.StopScaleAnimation();
		bandage.ScaleX = -1f;
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(holder.Width - 151, 135);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(holder.Width - 145, 156);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(holder.Width - 160, 140);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(51, 156);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(holder.Width - 107, 124);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(holder.Width - 107, 114);
		}
	}else{
		bandage.SetHidden(true);
	}
}else if(bandage.Object.String("ForFetcher").IsEqualToString("BandageHose")){
	if(holding||holder.Position_state==null||holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(5942))||holder.Position_state.IsEqualToString("")||holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26266))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33744);
		bandage.UpdateImage();
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(138, 123);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(130, 147);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(152, 127);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(146, 144);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(113, 117);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(116, 102);
		}
	}else if(holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13414))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33692);
		bandage.UpdateImage();
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(148, 135);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(142, 157);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(158, 139);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(154, 157);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(106, 123);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(106, 112);
		}
	}else if(holder.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13362))){
		bandage.Object.Position_state = per+ResourceStrings.DecryptResourceString(33662);
		bandage.StopScaleAnimation();
		bandage.ScaleX = -1f;
		bandage.UpdateImage();
		if(per.IsEqualToString("STETHOSCOPE")){
			bandage.Object.Center = new CCPoint(holder.Width - 55, 121);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(holder.Width - 64, 144);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(25140))){
			bandage.Object.Center = new CCPoint(holder.Width - 50, 131);
			if(holder.Bool(ResourceStrings.DecryptResourceString(33590))) bandage.Object.Center = new CCPoint(150, 148);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13392))){
			bandage.Object.Center = new CCPoint(holder.Width - 36, 118);
		}else if(per.IsEqualToString(ResourceStrings.DecryptResourceString(13402))){
			bandage.Object.Center = new CCPoint(holder.Width - 31, 108);
		}
	}else{
		bandage.SetHidden(true);
	}
}else{
	return;
}
bandage.ApplyPosition(bandage.Object.Center);
// When holding, the model gets its old center and state back after the view has been placed.
// UpdateImage is not called again, so the image keeps the computed state.
if(holding){
	bandage.Object.Center = center;
	bandage.Object.Position_state = state;
}
}
public static void Closet (ObjectView surface){
foreach (ObjectView view in surface.GetSubviewList()) {
		if(view==null)continue;
		view.SetScaleXValue(0.85f);
		// Like Lockersurface, with a 0.85 scale, 10 lower, and with the clamp measured from model
		// width times 0.85 instead of the frame.
		view.Object.Center = new CCPoint(view.Object.Center.X, surface.Object.Height-view.Object.Height*0.85f/2 + view.Object.Value("height")-10);
		var wp=surface.ConvertPointFromView(view.GetPositionValue(),view.GetSuperview());
		if(wp.X - view.Object.Width*0.85f/2 < 0f){
			view.Object.Center = new CCPoint(view.Object.Width*0.85f/2, view.Object.Center.Y);
		}
		if(wp.X + view.Object.Width*0.85f/2 > surface.Object.Width){
			view.Object.Center = new CCPoint(surface.Object.Width-view.Object.Width*0.85f/2, view.Object.Center.Y);
		}
		view.UpdatePosition();
	}
}
public static void Tray (ObjectView tray){
foreach (ObjectView view in tray.GetSubviewList()) {
	if(view==null)continue;
	// Depth by type: one resource type 1000 (also turned -90), "OnTray" 10, "Food1" 5, anything
	// else 100. Every tray item's state is then cleared.
	if(view.Object.IsType (ResourceStrings.DecryptResourceString(28414))){
		view.SetRotationValue(-90);
		view.attachment.SetDepth(1000);
	}else if(view.Object.IsType ("OnTray")){
		view.attachment.SetDepth(10);
	}else if(view.Object.IsType ("Food1")){
		view.attachment.SetDepth(5);
	}else{
		view.attachment.SetDepth(100);
	}
	view.Object.Position_state = "";
	view.UpdateImage();
}
}
public static void Food1 (ObjectView tray){
foreach (ObjectView view in tray.GetSubviewList()) {
	// Movable items get depth 15 and fixed ones 5. The first object on each of three
	// resource-named categories then overrides that with 10, 1 and 0, in that order, so a later
	// match wins.
	if(view.Object.Movable){
		view.attachment.SetDepth(15);
	}else{
		view.attachment.SetDepth(5);
	}
}
var a = tray.Object.GetObjectsOn (ResourceStrings.DecryptResourceString(30464));
if(a.Count>0){
var ov2 = tray.FindObjectView((DHObject)a[0]);
ov2.attachment.SetDepth(10);
}
a = tray.Object.GetObjectsOn (ResourceStrings.DecryptResourceString(30506));
if(a.Count>0){
var ov1 = tray.FindObjectView((DHObject)a[0]);
ov1.attachment.SetDepth(1);
}
a = tray.Object.GetObjectsOn (ResourceStrings.DecryptResourceString(29158));
if(a.Count>0){
var ov3 = tray.FindObjectView((DHObject)a[0]);
ov3.attachment.SetDepth(0);
}
}
/// <summary>
/// Food2, Food3, Food4, Foodegg and Onplate share Food1's depth rules.
/// </summary>
public static void Food2 (ObjectView tray){Food1(tray);}
public static void Food3 (ObjectView tray){Food1(tray);}
public static void Food4 (ObjectView tray){Food1(tray);}
public static void Foodegg (ObjectView tray){Food1(tray);}
public static void Onplate (ObjectView tray){
Food1(tray);
}
public static void Trolley (ObjectView trolley){
foreach (ObjectView view in trolley.GetSubviewList()) {
	if(view!=null){
	// Depth is the truncated Center.Y minus 105 plus half the height. A view at y 120 that is 30
	// tall gets 30.
	view.attachment.SetDepth((int)view.Object.Center.Y-105+(int)(view.Object.Height/2));
	}
}
}
public static void Copies (ObjectView trolley){
foreach(ObjectView view in trolley.GetSubviewList()){
if(view!=null)
view.SetScaleXValue (  0.9f);
}
}
public static void Mopbucket (ObjectView bucket){
foreach (ObjectView view in bucket.GetSubviewList()) {
if(view!=null){
// Every view goes to (60,10) in the "MOP" state.
view.Object.Center = new CCPoint(60, 10);
view.Object.Position_state = "MOP";
view.UpdateImage();
view.UpdatePosition();
}}}
public static void Fryingpan (ObjectView pan){
foreach (ObjectView view in pan.GetSubviewList()) {
if(view==null)continue;
view.Object.Center = new CCPoint(26, 17);
// Items in "Pan2" sit 4 lower than in other pans, and eggs are narrowed to 0.7.
if(pan.Object.Name.IsEqualToString("Pan2")){
view.Object.Center = new CCPoint(26, 13);
}
view.UpdatePosition();
if(view.Object.IsType (("Egg"))){
view.SetScaleXValue(  0.7f);
}
}
}
public static void Toaster (ObjectView toaster){
foreach (ObjectView view in toaster.GetSubviewList()) {
if(view==null)continue;
// "Bread2" is pushed to depth -20 and the reflection view is not changed. Other items get depth
// -30 when their x is past 26, and -10 otherwise.
if(view.Object.Name.IsEqualToString("Bread2")){
view.attachment.SetDepth(-20);
continue;
}
if(view.Object.Name.IsEqualToString("toaster2/reflection"))continue;
view.attachment.SetDepth(view.Object.Center.X > 26 ? -30:-10);
// Items raised above y 10 stop taking touches. Nothing here turns touch back on.
if(view.Object.Center.Y > 10){
view.SetUserInteractionEnabled(false);
}
}
}
public static void Toaster2 (ObjectView toaster){
Toaster(toaster);
}
public static void Breadpacket (ObjectView toaster){
	foreach (ObjectView view in toaster.GetSubviewList()) {
		if(view!=null){
			view.attachment.SetDepth(5);
			// Fixed spot, depth, tilt and scale, with the state cleared before the image refresh.
			view.Object.Center = new CCPoint(52, 28);
			view.ApplyPosition(view.Object.Center);
			view.Object.Position_state = "";
			view.SetScaleXValue(0.9f);
			view.SetRotationValue(5);
			view.UpdateImage();
		}
	}
}
public static void Straw (ObjectView cup){
// Only the first "Straw" is placed, at y 10, centered across the cup and sent behind.
var a=cup.Object.GetObjectsOn("Straw");
if(a.Count==0)return;
var v=cup.FindObjectView((DHObject)a[0]);
v.Object.Center = new CCPoint(cup.Object.Width/2, 10);
v.UpdatePosition();
cup.SendToBack(v);
v.attachment.SetDepth(-100);
}
public static void Straws (ObjectView cup){
var a=cup.Object.GetObjectsOn("Straw17");
ObjectView v=null;
if(a.Count==0)return;
// Index 0 of "Straw17" is left as is. The rest, except Moving ones, are centered in the cup at
// depth -100.
for (int i=1;i<a.Count;i++) {
var dho=(DHObject)a[i];
if(dho.Moving)continue;
v=cup.FindObjectView(dho);
v.ApplyPosition(new CCPoint(cup.Object.Width/2, cup.Object.Height/2));
v.attachment.SetDepth(-100);
}
}
public static void Bag (ObjectView bag){
foreach (UiView v in bag.GetSubviewList()) {
if (v is ObjectView&&!((ObjectView)v).Object.Moving) {
((ObjectView)v).SetScaleXValue(0.8f);
if(((ObjectView)v).Object.IsType(ResourceStrings.DecryptResourceString(28156))){
((ObjectView)v).ScaleX=1f;
((ObjectView)v).ScaleY=0.6f;
}
}}
var count=bag.Object.GetObjectsOn("Cash").Count;
// The bag image follows the number of "Cash" objects on it. With ownedLimit 3 and ownedMax 6, four
// notes give "halfbag" and six give "bag".
if(count>=bag.Object.Value("ownedMax")){
	bag.Object.State = "bag";
}else if(count>=bag.Object.Value("ownedLimit")){
	bag.Object.State = "halfbag";
}else{
	bag.Object.State = "";
}
bag.UpdateImage();
}
public static void Schoolbag (ObjectView bag){
foreach (UiView v in bag.GetSubviewList()) {
	if (v is ObjectView){
		if(((ObjectView)v).Object.Moving){
			continue;
		}
		((ObjectView)v).SetScaleXValue(0.68f);
		if(((ObjectView)v).Object.IsType(ResourceStrings.DecryptResourceString(28156))){
			((ObjectView)v).SetRotationValue(90);
		}
	}
}
var count=bag.Object.GetObjectsOn("Cash").Count;
if(count>=bag.Object.Value("ownedMax")){
	bag.Object.State = "bag";
}else if(count>=bag.Object.Value("ownedLimit")){
	bag.Object.State = "halfbag";
}else{
	bag.Object.State = "";
}
bag.UpdateImage();
}
public static void Fork (ObjectView fork){
if(fork.GetSubviewList().Count==0)return;
// Only the first subview is placed, cast without a type check. It sits 3 up when the fork is in
// "prongs" state and 17 up otherwise.
var view=(ObjectView)fork.GetSubviewList()[0];
if(fork.Object.State.IsEqualToString("prongs")){
view.Object.Center = new CCPoint(fork.Object.Width/2, 3);
}else{
view.Object.Center = new CCPoint(fork.Object.Width/2, 17);
}
view.ApplyPosition (view.Object.Center);
}
public static void Flag (ObjectView holder){
	foreach(ObjectView v in holder.GetSubviewList()){
		if(v!=null){
			{
				// Fixed spot with a 1.5 horizontal scale, and the model Center is copied from the
				// view.
				v.ApplyPosition(new CCPoint(80, 24));
				v.Object.Center = v.GetPositionValue();
				v.SetScaleXValue(1.5f);
			}
		}
	}
}
public static void Rollers (ObjectView item){
// Only tilts the item itself; its children are not touched.
item.SetRotationValue(4);
}
public static void Rail (ObjectView rail){
if(rail!=null){
	// A copy is iterated, because the second loop re-adds or inserts the views into the rail and
	// so changes its subview list.
	var a=new List<UiView>(rail.GetSubviewList());
	foreach (var s in a) {
		var v=s as ObjectView;
		if(v.Object.Moving){
			continue;
		}
		// Depth is the negated x, so views further right get lower depth. Views at x 10, 50 and 90
		// get -10, -50 and -90.
		v.attachment.SetDepth((int)(-v.GetPositionValue().X));
		v.Object.Position_state="Normal";
		v.Object.StringValue("State",ResourceStrings.DecryptResourceString(33956));
		v.UpdateImage();
	}
	// iw starts at the full count, Moving views included, and falls only for views that are
	// placed.
	int iw=a.Count;
	// Sorts by depth, highest first, which orders the views left to right.
	a.Sort((v1, v2)=>{
		float first = v1.attachment.GetDepth();
		float second = v2.attachment.GetDepth();
		if(first<second){
			return 1;
		}
		if(first>second){
			return -1;
		}
		return 0;
	});
	foreach (var s in a) {
		var v=s as ObjectView;
		if(v.Object.Moving){
			continue;
		}
		// With "RailMask" the views are appended at depth 0. Otherwise each is inserted at index 0
		// with depth iw*200. Three views at x 10, 50 and 90 get 600, 400 and 200, and the
		// rightmost ends first in the list.
		if(rail.Object.Bool("RailMask")){
			rail.AddSubview(v);
			v.attachment.SetDepth(0);
		}else{
			rail.InsertSubview(v,0);
			v.attachment.SetDepth(iw*200);
			iw--;
		}
		// The bottom-center anchor is set before SetPositionOnRail and the "perspective" scale,
		// and UpdatePosition comes last.
		v.attachment.SetAnchorPoint(new CCPoint(.5f,0));
		v.Object.SetPositionOnRail();
		v.SetScaleXValue(v.Object.Value("perspective"));
		v.UpdatePosition();
	}
}else{
	// A null rail only calls InitializeLogging with a resource string.
	AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(33932));
}
}
public static void Candyfloss (ObjectView holder){
foreach (ObjectView view in holder.GetSubviewList()) {
if(view==null)continue;
// Fixed spot (19,24), with the model Center copied back from the view.
view.ApplyPosition(new CCPoint(19, 24));
view.Object.Center = view.GetPositionValue();
}}
public static void Surface (ObjectView surface){
foreach(ObjectView v in surface.GetSubviewList()){
// Depth is 100 plus the frame's max Y plus a numeric model value. A frame reaching y 60 with value
// 5 gets 165.
v.attachment.SetDepth((int)(100+CGRect.GetMaxY(v.GetFrameRect())+v.Object.Value(ResourceStrings.DecryptResourceString(8204))));
}
}
}
}
