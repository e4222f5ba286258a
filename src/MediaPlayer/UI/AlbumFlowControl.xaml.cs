/*
 * Animates a coverflow-style row of album panels in a 3D viewport, with matching shadow
 * transforms, and reports clicks on those panels. A caller lays the panels out with one of the
 * Preset methods, sets MoveAlbumFlowDirection and clears EndAlbumFlowAnimation. From then on every
 * WPF render frame calls doAlbumFlowAnimation, which turns the elapsed time into an eased step and
 * uses it to shift the outer panels and to slide and turn the two panels swapping through the
 * centre. When the move is done it snaps every transform back to the rest layout and sets the end
 * flag again. Left-button hit-testing maps the struck model to the CenterAlbumClicked or
 * AlbumClicked events, and SetAlbumFlowImage swaps images in by brush name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace com.alvoto.MediaPlayer.UI
{
    public partial class AlbumFlowControl : UserControl
    {
        /// <summary>
        /// Divisor that turns per-frame elapsed time into a fraction: at 1000 ms, a 16 ms frame
        /// yields 0.016. It is not the length of a whole move, which comes out of the easing loop
        /// in doAlbumFlowAnimation.
        /// </summary>
        long animationTimeTotal = 1000; // ms
        public delegate void CenterAlbumClickedEventHandler();
        /// <summary>
        /// Raised from the hit-test callback when the model named CenterAlbumGeometryModel3D is
        /// clicked.
        /// </summary>
        public event CenterAlbumClickedEventHandler CenterAlbumClicked;
        public delegate void AlbumClickedEventHandler(int album);
        /// <summary>
        /// Raised with a panel number when one of the numbered album models is clicked; the number
        /// comes from the model name that matched.
        /// </summary>
        public event AlbumClickedEventHandler AlbumClicked;
        /// <summary>
        /// Angle in degrees that the two centre-swapping panels turn through during one move, and
        /// also the clamp limit in both rotate methods.
        /// </summary>
        double viewAngleAlbumFlow = 80;
        /// <summary>
        /// Spacing in X between neighbouring side panels (the presets place them 0.5 apart, e.g.
        /// 1.3, 1.8, 2.3). It is also the starting value of distanceRemainingAlbumFlow, so one move
        /// shifts the side rows by exactly one slot.
        /// </summary>
        double distanceXSideAlbumFlow = 0.5;
        /// <summary>
        /// X gap between the centre slot and the first side slot (±1.3 in the presets); the centre
        /// pair travels about this far in X per move.
        /// </summary>
        double distanceXCenterAlbumFlow = 1.3;
        /// <summary>
        /// How far forward in Z the centre panel sits (1 in the presets, versus 0 for the panels
        /// beside it).
        /// </summary>
        double distanceZCenterAlbumFlow = 1;
        /// <summary>
        /// True while idle. The render handler does nothing until this is cleared, and
        /// doAlbumFlowAnimation sets it again when the move completes.
        /// </summary>
        bool endAlbumFlowAnimation = true;
        /// <summary>
        /// Tick stamp of the previous animated frame; calcPercentAnimation measures elapsed time
        /// from it, and it is refreshed after every frame, including skipped ones.
        /// </summary>
        long animationAlbumFlowFrameTicksStart;
        long animationAlbumFlowTicksStart;
        /// <summary>
        /// Distance the side panels still have to travel in the current move. Each preset resets it
        /// to 0.5, every frame reduces it, and the move ends once it drops below zero. It also
        /// drives the easing factor.
        /// </summary>
        double distanceRemainingAlbumFlow;
        /// <summary>
        /// 1 moves the row right and -1 moves it left. Any other value leaves every panel in place,
        /// while the remaining distance still counts down and the move still ends.
        /// </summary>
        int moveAlbumFlowDirection;

        public AlbumFlowControl()
        {
            InitializeComponent();
            // Rendering fires once per frame on the UI thread, so the animation steps in time with
            // the display rather than on a timer. The handler only acts while
            // EndAlbumFlowAnimation is false.
            System.Windows.Media.CompositionTarget.Rendering += new EventHandler(AlbumFlow_Rendering);
        }

        /// <summary>
        /// Writing false starts the per-frame animation; doAlbumFlowAnimation writes it back to
        /// true when the move finishes.
        /// </summary>
        public bool EndAlbumFlowAnimation
        {
            set { endAlbumFlowAnimation = value; }
            get { return endAlbumFlowAnimation; }
        }

        /// <summary>
        /// Must be set before the animation starts, because each frame reads it to choose which
        /// panels move and in which direction.
        /// </summary>
        public int MoveAlbumFlowDirection
        {
            set { moveAlbumFlowDirection = value; }
            get { return moveAlbumFlowDirection; }
        }

        /// <summary>
        /// Stamps the current time as the previous frame, so the first animated frame measures only
        /// the time since this call. Without it, that first frame would usually exceed the 0.3
        /// stall limit and be spent only refreshing the stamp.
        /// </summary>
        public void InitilizeAnimationAlbumFlowParameters()
        {
            animationAlbumFlowTicksStart = System.DateTime.Now.Ticks;
            animationAlbumFlowFrameTicksStart = System.DateTime.Now.Ticks;
        }
        
        /// <summary>
        /// Only the left button triggers hit-testing. The point is taken relative to the viewport
        /// so that it matches the 3D camera's projection.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point mousePosition = e.GetPosition(this.viewport3D);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // No filter callback is passed; hitTestUp runs for each hit and decides whether
                // enumeration continues.
                VisualTreeHelper.HitTest(this.viewport3D, null, new HitTestResultCallback(hitTestUp), new PointHitTestParameters(mousePosition));
            }
        }

        /// <summary>
        /// Walks the hit results until it finds a mesh hit on a ModelVisual3D whose model is a
        /// GeometryModel3D, then compares that model by reference with models looked up by name in
        /// the viewport. Each match raises its event. The first such mesh hit stops the enumeration
        /// whether or not it matched, so a hit on an unnamed model yields no event.
        /// </summary>
        private HitTestResultBehavior hitTestUp(HitTestResult result)
        {
            // Retrieve the results of the hit test.
            RayMeshGeometry3DHitTestResult rayMeshResult = result as RayMeshGeometry3DHitTestResult;



            // If a result was returned, validate it.
            if (rayMeshResult == null)
            {
                // Non-mesh results are skipped so that enumeration can reach a mesh behind them.
                return HitTestResultBehavior.Continue;
            }

            // Retrieve the ModelVisual3D that was hit.
            ModelVisual3D hitModelVisual = rayMeshResult.VisualHit as ModelVisual3D;
            if (hitModelVisual == null)
            {
                return HitTestResultBehavior.Continue;
            }

            // Retrieve the GeometryModel3D that was hit.
            GeometryModel3D hitGeometryModel3D = rayMeshResult.ModelHit as GeometryModel3D;
            if (hitGeometryModel3D == null)
            {
                return HitTestResultBehavior.Continue;
            }

            // FindName runs on every comparison. A name that is not in the viewport gives null,
            // which never equals the non-null hit model, so that branch simply stays silent.
            if (hitGeometryModel3D == this.viewport3D.FindName("CenterAlbumGeometryModel3D") as GeometryModel3D)
            {
                this.CenterAlbumClicked?.Invoke();
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album0GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(0);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album1GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(1);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album2GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(2);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album3GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(3);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album4GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(4);
            }
            
            if (hitGeometryModel3D == this.viewport3D.FindName("Album6GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(6);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album7GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(7);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album8GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(8);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album9GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(9);
            }
            if (hitGeometryModel3D == this.viewport3D.FindName("Album10GeometryModel3D") as GeometryModel3D)
            {
                this.AlbumClicked?.Invoke(10);
            }
            // Stop the hit test enumeration since we found our hit.
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// Runs every frame; the flag check keeps the idle cost to one comparison.
        /// </summary>
        private void AlbumFlow_Rendering(object sender, EventArgs e)
        {
            if (!endAlbumFlowAnimation)
            {
                doAlbumFlowAnimation();
            }
        }

        /// <summary>
        /// X step signed by the flow direction. For example, direction -1, distance 1.3, percent
        /// 0.016 and factor 10.88 give about -0.226.
        /// </summary>
        private double calcOffsetXAlbum(double flowDirection, double distanceX, double percentAnimation, double accelerationFactor)
        {
            double offsetX = 0;
            offsetX = flowDirection * percentAnimation * distanceX * accelerationFactor;
            return offsetX;
        }

        private double calcOffsetYAlbum(double flowDirection, double distanceY, double percentAnimation, double accelerationFactor)
        {
            double offsetY = 0;
            offsetY = flowDirection * percentAnimation * distanceY * accelerationFactor;
            return offsetY;
        }

        /// <summary>
        /// Unlike the X step, this ignores the direction, because the caller picks the Z sign: the
        /// panel coming into the centre gains Z and the one leaving it loses Z.
        /// </summary>
        private double calcOffsetZAlbum(double flowDirection, double distanceZ, double percentAnimation, double accelerationFactor)
        {
            double offsetZ = 0;
            offsetZ = percentAnimation * distanceZ * accelerationFactor;
            return offsetZ;
        }

        /// <summary>
        /// Computes this frame's step (percent × distance × factor), subtracts it from
        /// distanceRemainingAlbumFlow and returns it signed by the direction. For example,
        /// remaining 0.5, percent 0.016 and factor 10.88 give a step of about 0.087 and leave about
        /// 0.413. The frame that pushes the remainder below zero returns 0 instead, so side panels
        /// do not overshoot their slot.
        /// </summary>
        private double calcRemainingDistanceAlbumFlow(double flowDirection, double distance, double percentAnimation, double accelerationFactor)
        {
            double remainingDistance = 0;
            double remainingDistanceOneFrame = percentAnimation * distance * accelerationFactor;
            distanceRemainingAlbumFlow = distanceRemainingAlbumFlow - remainingDistanceOneFrame;
            remainingDistance = remainingDistanceOneFrame * flowDirection;
            if (distanceRemainingAlbumFlow < 0)
            {
                remainingDistance = 0;
            }
            return remainingDistance;
        }

        /// <summary>
        /// Returns the time since frameTicks as a fraction of animationTimeTotal. DateTime ticks
        /// are 100 ns, so 1000 ms is 10,000,000 ticks, and a 16 ms frame (160,000 ticks) gives
        /// 0.016.
        /// </summary>
        private double calcPercentAnimation(long frameTicks)
        {
            double percent = 0;
            // animation time in ticks
            long animationTimeTotalInTicks = TimeSpan.TicksPerMillisecond * animationTimeTotal;
            // convert ticks to a percentage
            long ticksDiff = System.DateTime.Now.Ticks - frameTicks;
            // Both values are converted to double before dividing, so the result keeps its
            // fraction instead of being truncated by integer division.
            double ticksDiffConvert = System.Convert.ToDouble(ticksDiff);
            double animationTimeTotalConvert = System.Convert.ToDouble(animationTimeTotalInTicks);
            percent = ticksDiffConvert / animationTimeTotalConvert;
            return percent;
        }

        /// <summary>
        /// Per-frame turn in degrees. For example, percent 0.016 and factor 10.88 with an angle of
        /// 80 give about 13.9 degrees.
        /// </summary>
        private double calcRotationAngle(double angle, double percentAnimation, double accelerationFactor)
        {
            double rotationAngle = 0;
            rotationAngle = percentAnimation * accelerationFactor * angle;
            return rotationAngle;
        }

        /// <summary>
        /// Runs one animation frame. The time fraction and the easing factor form a per-frame
        /// product. Side panels move by 0.5 times that product, while the centre pair slides 1.3
        /// times it in X, moves 1 times it in Z and turns 80 times it. Because the remaining
        /// distance falls by 0.5 times the same product, the products summed over a move add up to
        /// about 1. The totals therefore come out near 1.3 in X, 1 in Z and 80 degrees before the
        /// final snap.
        /// </summary>
        private void doAlbumFlowAnimation()
        {
            // calculate percent of animation
            double percentAnimation = calcPercentAnimation(animationAlbumFlowFrameTicksStart);


            // A gap of more than 300 ms, such as the first frame after a pause, is treated as a
            // stall. The stamp is refreshed and nothing moves, which avoids one large jump.
            if (percentAnimation > 0.3)
            {
                animationAlbumFlowFrameTicksStart = System.DateTime.Now.Ticks;
                return;
            }

            // Computed from the remaining distance before this frame's step is subtracted.
            double accelerationFactor = calcAlbumFlowAccelerationFactor();

            // Must run before the other offsets are used, because it updates
            // distanceRemainingAlbumFlow, which the end check below reads.
            double remainingDistX = calcRemainingDistanceAlbumFlow(moveAlbumFlowDirection, distanceXSideAlbumFlow, percentAnimation, accelerationFactor);
            double offsetX = calcOffsetXAlbum(moveAlbumFlowDirection, distanceXCenterAlbumFlow, percentAnimation, accelerationFactor);
            double offsetZ = calcOffsetZAlbum(moveAlbumFlowDirection, distanceZCenterAlbumFlow, percentAnimation, accelerationFactor);
            double angle = calcRotationAngle(viewAngleAlbumFlow, percentAnimation, accelerationFactor);


            // perform actual animations for this frame

            flowSideAlbums(remainingDistX);

            // flowSideAlbums has already moved the outer panels on both sides. These branches move
            // the panel next to the centre pair and the pair itself: with direction 1, panel 4
            // joins the side row while panels 5 and 6 swap through the centre; with -1, panel 6
            // moves while panels 5 and 4 swap.
            if (moveAlbumFlowDirection == 1)
            {
                flowSideAlbumsRight(remainingDistX);
                flowCenterAlbumsRight(offsetX, offsetZ);
                rotateCenterAlbumFlowRight(angle);

            }
            if (moveAlbumFlowDirection == -1)
            {
                flowSideAlbumsLeft(remainingDistX);
                flowCenterAlbumsLeft(offsetX, offsetZ);
                rotateCenterAlbumFlowLeft(angle);

            }

            // Once the side travel is used up, the flag returns to idle and every transform is
            // snapped to the rest layout. This absorbs rounding and overshoot from the last frame
            // and also resets the remaining distance to 0.5.
            if (distanceRemainingAlbumFlow < 0)
            {
                endAlbumFlowAnimation = true;
                PresetAlbumFlowInitialPositions();
            }

            // start time interval for next frame
            animationAlbumFlowFrameTicksStart = System.DateTime.Now.Ticks;
        }

        /// <summary>
        /// Easing factor from the remaining distance d: 35 × (d^1.7 + 0.003). At the start, d = 0.5
        /// gives about 35 × 0.311 ≈ 10.9, so the first steps are large. As d nears 0 the factor
        /// falls toward 35 × 0.003 = 0.105, so the move slows into its slot. The offset keeps the
        /// factor above zero, so the remainder can still cross zero and end the move.
        /// </summary>
        private double calcAlbumFlowAccelerationFactor()
        {
            double acceleration;
            double offset = 0.003;
            double exponent = 1.7;
            double factor = 35;
            // Math.Pow of a negative base with a non-integer exponent is NaN. The end check in
            // doAlbumFlowAnimation resets the remainder to 0.5 on the same frame it goes negative,
            // so this call sees a non-negative value.
            acceleration = factor * (Math.Pow(distanceRemainingAlbumFlow, exponent) + offset);
            return acceleration;
        }

        /// <summary>
        /// Decreases the angles of panels 5 and 6: over a right move, 5 goes from 80 to 0 and 6
        /// from 0 to -80. Once 6 passes -80, both are pinned to those end angles. A NaN result
        /// keeps the previous angle, and the shadows copy the final values.
        /// </summary>
        private void rotateCenterAlbumFlowRight(double angle)
        {
            double previousAngleAlbumFlow5 = albumFlowRotate3D_5.Angle;
            double previousAngleAlbumFlow6 = albumFlowRotate3D_6.Angle;

            albumFlowRotate3D_5.Angle = albumFlowRotate3D_5.Angle - angle;
            albumFlowRotate3D_6.Angle = albumFlowRotate3D_6.Angle - angle;

            if (albumFlowRotate3D_6.Angle < -viewAngleAlbumFlow)
            {
                albumFlowRotate3D_5.Angle = 0;
                albumFlowRotate3D_6.Angle = -viewAngleAlbumFlow;
            }

            if (Double.IsNaN(albumFlowRotate3D_5.Angle))
            {
                albumFlowRotate3D_5.Angle = previousAngleAlbumFlow5;
            }
            if (Double.IsNaN(albumFlowRotate3D_6.Angle))
            {
                albumFlowRotate3D_6.Angle = previousAngleAlbumFlow6;
            }

            albumFlowShadowRotate3D_5.Angle = albumFlowRotate3D_5.Angle;
            albumFlowShadowRotate3D_6.Angle = albumFlowRotate3D_6.Angle;

        }

        /// <summary>
        /// Mirror of the right rotation for a left move: angles increase, taking 5 from -80 to 0
        /// and 4 from 0 to 80. Both are pinned once 4 passes 80.
        /// </summary>
        private void rotateCenterAlbumFlowLeft(double angle)
        {
            double previousAngleAlbumFlow5 = albumFlowRotate3D_5.Angle;

            albumFlowRotate3D_5.Angle = albumFlowRotate3D_5.Angle + angle;
            albumFlowRotate3D_4.Angle = albumFlowRotate3D_4.Angle + angle;

            if (albumFlowRotate3D_4.Angle > viewAngleAlbumFlow)
            {
                albumFlowRotate3D_4.Angle = viewAngleAlbumFlow;
                albumFlowRotate3D_5.Angle = 0;
            }

            if (Double.IsNaN(albumFlowRotate3D_5.Angle))
            {
                albumFlowRotate3D_5.Angle = previousAngleAlbumFlow5;
            }

            albumFlowShadowRotate3D_5.Angle = albumFlowRotate3D_5.Angle;
            albumFlowShadowRotate3D_4.Angle = albumFlowRotate3D_4.Angle;

        }

        /// <summary>
        /// Both panels move by the same signed X step. In a left move, panel 5 comes forward toward
        /// Z 1 while panel 4 drops back toward Z 0, and each shadow copies its panel's new values.
        /// </summary>
        private void flowCenterAlbumsLeft(double offsetX, double offsetZ)
        {
            albumFlowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX + offsetX;
            albumFlowShadowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX;

            albumFlowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ + offsetZ;
            albumFlowShadowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ;

            albumFlowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX + offsetX;
            albumFlowShadowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX;

            albumFlowTranslate3D_4.OffsetZ = albumFlowTranslate3D_4.OffsetZ - offsetZ;
            albumFlowShadowTranslate3D_4.OffsetZ = albumFlowTranslate3D_4.OffsetZ;
        }

        /// <summary>
        /// Right-move counterpart, with panel 6 as the one leaving the centre and dropping back in
        /// Z.
        /// </summary>
        private void flowCenterAlbumsRight(double offsetX, double offsetZ)
        {
            albumFlowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX + offsetX;
            albumFlowShadowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX;

            albumFlowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ + offsetZ;
            albumFlowShadowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ;

            albumFlowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX + offsetX;
            albumFlowShadowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX;

            albumFlowTranslate3D_6.OffsetZ = albumFlowTranslate3D_6.OffsetZ - offsetZ;
            albumFlowShadowTranslate3D_6.OffsetZ = albumFlowTranslate3D_6.OffsetZ;
        }

        /// <summary>
        /// Moves panel 4, which travels from -1.8 to -1.3 during a right move, so it shifts along
        /// with the outer row.
        /// </summary>
        private void flowSideAlbumsRight(double offsetX)
        {
            albumFlowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX + offsetX;
            albumFlowShadowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX;
        }

        /// <summary>
        /// Left-move counterpart for panel 6, which travels from 1.8 to 1.3.
        /// </summary>
        private void flowSideAlbumsLeft(double offsetX)
        {
            albumFlowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX + offsetX;
            albumFlowShadowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX;
        }

        /// <summary>
        /// Shifts the outer panels 0–3 and 7–10 by the same X step, which keeps their 0.5 spacing.
        /// Each shadow translation copies its panel's new value; every move method follows this
        /// pattern so the shadows track their panels.
        /// </summary>
        private void flowSideAlbums(double offsetX)
        {
            albumFlowTranslate3D_3.OffsetX = albumFlowTranslate3D_3.OffsetX + offsetX;
            albumFlowShadowTranslate3D_3.OffsetX = albumFlowTranslate3D_3.OffsetX;
            albumFlowTranslate3D_2.OffsetX = albumFlowTranslate3D_2.OffsetX + offsetX;
            albumFlowShadowTranslate3D_2.OffsetX = albumFlowTranslate3D_2.OffsetX;
            albumFlowTranslate3D_1.OffsetX = albumFlowTranslate3D_1.OffsetX + offsetX;
            albumFlowShadowTranslate3D_1.OffsetX = albumFlowTranslate3D_1.OffsetX;
            albumFlowTranslate3D_0.OffsetX = albumFlowTranslate3D_0.OffsetX + offsetX;
            albumFlowShadowTranslate3D_0.OffsetX = albumFlowTranslate3D_0.OffsetX;

            albumFlowTranslate3D_7.OffsetX = albumFlowTranslate3D_7.OffsetX + offsetX;
            albumFlowShadowTranslate3D_7.OffsetX = albumFlowTranslate3D_7.OffsetX;
            albumFlowTranslate3D_8.OffsetX = albumFlowTranslate3D_8.OffsetX + offsetX;
            albumFlowShadowTranslate3D_8.OffsetX = albumFlowTranslate3D_8.OffsetX;
            albumFlowTranslate3D_9.OffsetX = albumFlowTranslate3D_9.OffsetX + offsetX;
            albumFlowShadowTranslate3D_9.OffsetX = albumFlowTranslate3D_9.OffsetX;
            albumFlowTranslate3D_10.OffsetX = albumFlowTranslate3D_10.OffsetX + offsetX;
            albumFlowShadowTranslate3D_10.OffsetX = albumFlowTranslate3D_10.OffsetX;
        }

        /// <summary>
        /// Rest layout: panel 5 sits centred at Z 1 with angle 0, panel 4 at -1.3 turned 80, panel
        /// 6 at 1.3 turned -80, and the outer panels every 0.5 outward. It also rearms
        /// distanceRemainingAlbumFlow to 0.5. Both move presets animate toward this layout, and
        /// doAlbumFlowAnimation snaps to it at the end.
        /// </summary>
        public void PresetAlbumFlowInitialPositions()
        {
            distanceRemainingAlbumFlow = distanceXSideAlbumFlow;
            animationAlbumFlowTicksStart = System.DateTime.Now.Ticks;

            albumFlowTranslate3D_5.OffsetX = 0;
            albumFlowShadowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX;
            albumFlowTranslate3D_5.OffsetZ = 1;
            albumFlowShadowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ;
            albumFlowRotate3D_5.Angle = 0;
            albumFlowShadowRotate3D_5.Angle = albumFlowRotate3D_5.Angle;


            albumFlowTranslate3D_4.OffsetX = -1.3;
            albumFlowShadowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX;
            albumFlowTranslate3D_4.OffsetZ = 0;
            albumFlowShadowTranslate3D_4.OffsetZ = albumFlowTranslate3D_4.OffsetZ;
            albumFlowRotate3D_4.Angle = 80;
            albumFlowShadowRotate3D_4.Angle = albumFlowRotate3D_4.Angle;

            albumFlowTranslate3D_6.OffsetX = 1.3;
            albumFlowShadowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX;
            albumFlowTranslate3D_6.OffsetZ = 0;
            albumFlowShadowTranslate3D_6.OffsetZ = albumFlowTranslate3D_6.OffsetZ;
            albumFlowRotate3D_6.Angle = -80;
            albumFlowShadowRotate3D_6.Angle = albumFlowRotate3D_6.Angle;




            albumFlowTranslate3D_7.OffsetX = 1.8;
            albumFlowShadowTranslate3D_7.OffsetX = albumFlowTranslate3D_7.OffsetX;

            albumFlowTranslate3D_8.OffsetX = 2.3;
            albumFlowShadowTranslate3D_8.OffsetX = albumFlowTranslate3D_8.OffsetX;

            albumFlowTranslate3D_9.OffsetX = 2.8;
            albumFlowShadowTranslate3D_9.OffsetX = albumFlowTranslate3D_9.OffsetX;

            albumFlowTranslate3D_10.OffsetX = 3.3;
            albumFlowShadowTranslate3D_10.OffsetX = albumFlowTranslate3D_10.OffsetX;

            albumFlowTranslate3D_3.OffsetX = -1.8;
            albumFlowShadowTranslate3D_3.OffsetX = albumFlowTranslate3D_3.OffsetX;

            albumFlowTranslate3D_2.OffsetX = -2.3;
            albumFlowShadowTranslate3D_2.OffsetX = albumFlowTranslate3D_2.OffsetX;

            albumFlowTranslate3D_1.OffsetX = -2.8;
            albumFlowShadowTranslate3D_1.OffsetX = albumFlowTranslate3D_1.OffsetX;

            albumFlowTranslate3D_0.OffsetX = -3.3;
            albumFlowShadowTranslate3D_0.OffsetX = albumFlowTranslate3D_0.OffsetX;

        }

        /// <summary>
        /// Starting layout for a left move: every panel sits one slot to the right of rest, with
        /// panel 4 centred and panel 5 in the first right slot. Animating with direction -1 then
        /// slides everything back to the rest layout.
        /// </summary>
        public void PresetAlbumFlowPositionsMoveLeft()
        {
            distanceRemainingAlbumFlow = distanceXSideAlbumFlow;
            animationAlbumFlowTicksStart = System.DateTime.Now.Ticks;

            albumFlowTranslate3D_5.OffsetX = 1.3;
            albumFlowShadowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX;
            albumFlowTranslate3D_5.OffsetZ = 0;
            albumFlowShadowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ;
            albumFlowRotate3D_5.Angle = -80;
            albumFlowShadowRotate3D_5.Angle = albumFlowRotate3D_5.Angle;

            albumFlowTranslate3D_4.OffsetX = 0;
            albumFlowShadowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX;
            albumFlowTranslate3D_4.OffsetZ = 1;
            albumFlowShadowTranslate3D_4.OffsetZ = albumFlowTranslate3D_4.OffsetZ;
            albumFlowRotate3D_4.Angle = 0;
            albumFlowShadowRotate3D_4.Angle = albumFlowRotate3D_4.Angle;

            albumFlowTranslate3D_6.OffsetX = 1.8;
            albumFlowShadowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX;
            albumFlowTranslate3D_6.OffsetZ = 0;
            albumFlowShadowTranslate3D_6.OffsetZ = albumFlowTranslate3D_6.OffsetZ;
            albumFlowRotate3D_6.Angle = -80;
            albumFlowShadowRotate3D_6.Angle = albumFlowRotate3D_6.Angle;




            albumFlowTranslate3D_7.OffsetX = 2.3;
            albumFlowShadowTranslate3D_7.OffsetX = albumFlowTranslate3D_7.OffsetX;

            albumFlowTranslate3D_8.OffsetX = 2.8;
            albumFlowShadowTranslate3D_8.OffsetX = albumFlowTranslate3D_8.OffsetX;

            albumFlowTranslate3D_9.OffsetX = 3.3;
            albumFlowShadowTranslate3D_9.OffsetX = albumFlowTranslate3D_9.OffsetX;

            albumFlowTranslate3D_10.OffsetX = 3.8;
            albumFlowShadowTranslate3D_10.OffsetX = albumFlowTranslate3D_10.OffsetX;

            albumFlowTranslate3D_3.OffsetX = -1.3;
            albumFlowShadowTranslate3D_3.OffsetX = albumFlowTranslate3D_3.OffsetX;

            albumFlowTranslate3D_2.OffsetX = -1.8;
            albumFlowShadowTranslate3D_2.OffsetX = albumFlowTranslate3D_2.OffsetX;

            albumFlowTranslate3D_1.OffsetX = -2.3;
            albumFlowShadowTranslate3D_1.OffsetX = albumFlowTranslate3D_1.OffsetX;

            albumFlowTranslate3D_0.OffsetX = -2.8;
            albumFlowShadowTranslate3D_0.OffsetX = albumFlowTranslate3D_0.OffsetX;

        }

        /// <summary>
        /// Starting layout for a right move, the mirror of the left one: every panel sits one slot
        /// left of rest, with panel 6 centred and panel 5 at -1.3, so direction 1 returns to rest.
        /// </summary>
        public void PresetAlbumFlowPositionsMoveRight()
        {
            distanceRemainingAlbumFlow = distanceXSideAlbumFlow;
            animationAlbumFlowTicksStart = System.DateTime.Now.Ticks;

            albumFlowTranslate3D_5.OffsetX = -1.3;
            albumFlowShadowTranslate3D_5.OffsetX = albumFlowTranslate3D_5.OffsetX;
            albumFlowTranslate3D_5.OffsetZ = 0;
            albumFlowShadowTranslate3D_5.OffsetZ = albumFlowTranslate3D_5.OffsetZ;
            albumFlowRotate3D_5.Angle = 80;
            albumFlowShadowRotate3D_5.Angle = albumFlowRotate3D_5.Angle;


            albumFlowTranslate3D_6.OffsetX = 0;
            albumFlowShadowTranslate3D_6.OffsetX = albumFlowTranslate3D_6.OffsetX;
            albumFlowTranslate3D_6.OffsetZ = 1;
            albumFlowShadowTranslate3D_6.OffsetZ = albumFlowTranslate3D_6.OffsetZ;
            albumFlowRotate3D_6.Angle = 0;
            albumFlowShadowRotate3D_6.Angle = albumFlowRotate3D_6.Angle;

            albumFlowTranslate3D_7.OffsetX = 1.3;
            albumFlowShadowTranslate3D_7.OffsetX = albumFlowTranslate3D_7.OffsetX;
            albumFlowTranslate3D_8.OffsetX = 1.8;
            albumFlowShadowTranslate3D_8.OffsetX = albumFlowTranslate3D_8.OffsetX;
            albumFlowTranslate3D_9.OffsetX = 2.3;
            albumFlowShadowTranslate3D_9.OffsetX = albumFlowTranslate3D_9.OffsetX;
            albumFlowTranslate3D_10.OffsetX = 2.8;
            albumFlowShadowTranslate3D_10.OffsetX = albumFlowTranslate3D_10.OffsetX;

            albumFlowTranslate3D_4.OffsetX = -1.8;
            albumFlowShadowTranslate3D_4.OffsetX = albumFlowTranslate3D_4.OffsetX;
            albumFlowTranslate3D_4.OffsetZ = 0;
            albumFlowShadowTranslate3D_4.OffsetZ = albumFlowTranslate3D_4.OffsetZ;
            albumFlowRotate3D_4.Angle = 80;
            albumFlowShadowRotate3D_4.Angle = albumFlowRotate3D_4.Angle;

            albumFlowTranslate3D_3.OffsetX = -2.3;
            albumFlowShadowTranslate3D_3.OffsetX = albumFlowTranslate3D_3.OffsetX;

            albumFlowTranslate3D_2.OffsetX = -2.8;
            albumFlowShadowTranslate3D_2.OffsetX = albumFlowTranslate3D_2.OffsetX;

            albumFlowTranslate3D_1.OffsetX = -3.3;
            albumFlowShadowTranslate3D_1.OffsetX = albumFlowTranslate3D_1.OffsetX;

            albumFlowTranslate3D_0.OffsetX = -3.8;
            albumFlowShadowTranslate3D_0.OffsetX = albumFlowTranslate3D_0.OffsetX;

        }

        /// <summary>
        /// Looks up an ImageBrush by name in this control's name scope and sets its source. A name
        /// that finds nothing, or finds something other than an ImageBrush, throws. That exception
        /// is caught and written to the error log, with the method name appended, instead of
        /// propagating.
        /// </summary>
        public void SetAlbumFlowImage(System.Windows.Media.Imaging.BitmapImage img, string albumFlowImageBrush)
        {
            try
            {
                System.Windows.Media.ImageBrush imageBrush = (System.Windows.Media.ImageBrush)this.FindName(albumFlowImageBrush);

                imageBrush.ImageSource = img;

            }
            catch (Exception ex)
            {
                // The message suffix identifies which control and method the error came from.
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - AlbumFlowControl:SetAlbumFlowImage");
            }
        }


    }

}
