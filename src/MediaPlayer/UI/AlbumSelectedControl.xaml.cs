/*
 * Animates a selected album image and its shadow in a 3D viewport: once started, each rendered
 * frame slides it along X, optionally along Z, and turns it towards a viewing angle, slowing as it
 * nears the target. InitilizeAnimationAlbumSelectedParameters resets the transforms, loads
 * distanceRemaining and clears endAlbumSelectedAnimation; from then on the
 * CompositionTarget.Rendering handler calls doAlbumSelectedAnimation on every frame. Each frame
 * derives an acceleration factor from distanceRemaining, scales the offsets and angle by it, and
 * subtracts the X step from distanceRemaining. When distanceRemaining drops below zero the image
 * snaps to its final position and the flag stops further frames. Every transform change is copied
 * to the matching shadow transform.
 */
namespace com.alvoto.MediaPlayer.UI
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;


    public partial class AlbumSelectedControl : System.Windows.Controls.UserControl
    {
        

        /// <summary>
        /// Length in milliseconds of the reference time span; calcPercentAnimation divides the
        /// elapsed frame time by it, so 600 gives 6,000,000 ticks.
        /// </summary>
        private long animationTimeTotal = 600;
        /// <summary>
        /// Tick time at which the current frame started; it is reset at the end of each frame and
        /// on initialization, so elapsed time is measured per frame and not from the start of the
        /// animation.
        /// </summary>
        private long animationFrameTicksStart;
        private long animationTicksStart;
        /// <summary>
        /// X distance still to travel; it starts at distanceXCenterAlbumSelected, shrinks each
        /// frame in calcRemainingDistance, and ends the animation once it falls below zero.
        /// </summary>
        private double distanceRemaining;

        /// <summary>
        /// Target rotation angle in degrees; rotateCenterAlbumSelectedLeft clamps to it and
        /// finalPositionAlbumSelected sets it.
        /// </summary>
        private double viewAngleAlbumSelected = 50;
        /// <summary>
        /// Total X travel; the image ends at the negative of this value.
        /// </summary>
        private double distanceXCenterAlbumSelected = 2.101;
        private double distanceZCenterAlbumSelected = 0;

        /// <summary>
        /// While false, every rendered frame advances the animation; it starts true so nothing
        /// moves before initialization.
        /// </summary>
        private bool endAlbumSelectedAnimation = true;
        private System.Windows.Media.ImageBrush albumSelectedImageBrush = null;
        private int moveAlbumSelectedDirection;

        public AlbumSelectedControl()
        {
            InitializeComponent();

            // Rendering is raised once for each frame WPF composes, so this drives the animation
            // without a timer.
            CompositionTarget.Rendering += new EventHandler(AlbumSelected_Rendering);
        }

        void AlbumSelected_Rendering(object sender, EventArgs e)
        {
            if (endAlbumSelectedAnimation == false)
            {
                this.doAlbumSelectedAnimation();
            }
        }

        /// <summary>
        /// Behandel Mausklick 
        /// Durch den Maus-Klick kann kann der zum Teil sichtbare Titel ausgeewählt werden
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // The position is taken relative to viewport3D, the coordinate space the hit test
            // below runs in.
            Point mousePosition = e.GetPosition(viewport3D);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Only a left press starts the hit test, whose results are passed one by one to
                // hitTestUp.
                VisualTreeHelper.HitTest(viewport3D, null, new HitTestResultCallback(hitTestUp), new PointHitTestParameters(mousePosition));
            }
        }

        private HitTestResultBehavior hitTestUp(HitTestResult result)
        {
            // Accepts only a ray hit on a GeometryModel3D held by a ModelVisual3D and stops the
            // walk at the first such result; any other result lets the walk continue.
            RayMeshGeometry3DHitTestResult rayMeshResult = result as RayMeshGeometry3DHitTestResult;
            if (rayMeshResult == null)
            {
                return HitTestResultBehavior.Continue;
            }

            ModelVisual3D visualHit = rayMeshResult.VisualHit as ModelVisual3D;
            if (visualHit == null)
            {
                return HitTestResultBehavior.Continue;
            }

            GeometryModel3D model = rayMeshResult.ModelHit as GeometryModel3D;
            if (model == null)
            {
                return HitTestResultBehavior.Continue;
            }

            return HitTestResultBehavior.Stop;
        }

        public System.Windows.Media.ImageBrush AlbumSelectedImageBrush
        {
            set
            {
                albumSelectedImageBrush = value;
            }
        }

        private void doAlbumSelectedAnimation()
        {
            double percentAnimation = this.calcPercentAnimation();
            percentAnimation = 0.02;

            // If more than 0.3 of the 600 ms span (180 ms) has passed since the last frame, this
            // frame only restarts the frame clock and moves nothing.
            if (percentAnimation > 0.3)
            {
                animationFrameTicksStart = DateTime.Now.Ticks;
                return;
            }

            // The factor is read from distanceRemaining before calcRemainingDistance lowers it, so
            // the whole frame uses the distance left at its start.
            double accelerationFactor = this.calcAlbumSelectedAccelerationFactor();
            // Called for its effect on distanceRemaining; its return value is not used here.
            this.calcRemainingDistance(this.moveAlbumSelectedDirection, this.distanceXCenterAlbumSelected, percentAnimation, accelerationFactor);
            double offsetX = this.calcOffsetXAlbum(this.moveAlbumSelectedDirection, this.distanceXCenterAlbumSelected, percentAnimation, accelerationFactor);
            double offsetZ = this.calcOffsetZAlbum(this.moveAlbumSelectedDirection, this.distanceZCenterAlbumSelected, percentAnimation, accelerationFactor);
            double angle = this.calcRotationAngle(this.viewAngleAlbumSelected, percentAnimation, accelerationFactor);

            this.albumSelectedCenterLeft(offsetX, offsetZ);
            this.rotateCenterAlbumSelectedLeft(angle);

            // A negative remainder means the last step overshot, so the image is snapped to the
            // exact final transforms and the flag stops later frames.
            if (this.distanceRemaining < 0)
            {
                endAlbumSelectedAnimation = true;
                this.finalPositionAlbumSelected();
            }

            animationFrameTicksStart = DateTime.Now.Ticks;
        }


        /// <summary>
        /// Scales each step by the remaining distance so the motion slows near the end: 35 *
        /// ((distanceRemaining / 5)^1.7 + 0.005). At the start 2.101 / 5 = 0.4202, which raised to
        /// 1.7 is about 0.229, giving 35 * 0.234 ≈ 8.19; near zero the factor falls to 35 * 0.005 =
        /// 0.175, and that offset keeps the step above zero so the distance still runs out.
        /// </summary>
        private double calcAlbumSelectedAccelerationFactor()
        {
            double offset = 0.005d;
            double exponent = 1.7d;
            double factor = 35;

            double acceleration = factor * (Math.Pow(this.distanceRemaining/5, exponent) + offset);

            return acceleration;
        }

        #region Public Methods
        /// <summary>
        /// Starts a run: resets all transforms to zero, reloads the full X distance, restarts both
        /// clocks and clears the end flag so the next rendered frame begins moving.
        /// MoveAlbumSelectedDirection should be set first, since every frame reads it.
        /// </summary>
        public void InitilizeAnimationAlbumSelectedParameters()
        {
            this.initialPositionAlbumSelected();
            this.distanceRemaining = this.distanceXCenterAlbumSelected;

            animationTicksStart = DateTime.Now.Ticks;
            animationFrameTicksStart = DateTime.Now.Ticks;
            this.endAlbumSelectedAnimation = false;
        }
        #endregion


        #region positionAlbumSelected
        private void albumSelectedCenterLeft(double offsetX, double offsetZ)
        {
            // Subtracting the step moves the image towards negative X when the direction is
            // positive; the shadow copies the result instead of applying the step again, so the
            // two cannot drift apart.
            this.albumSelectedTranslate3D_5.OffsetX = this.albumSelectedTranslate3D_5.OffsetX - offsetX;
            this.albumSelectedShadowTranslate3D_5.OffsetX = this.albumSelectedTranslate3D_5.OffsetX;

            this.albumSelectedTranslate3D_5.OffsetZ = this.albumSelectedTranslate3D_5.OffsetZ - offsetZ;
            this.albumSelectedShadowTranslate3D_5.OffsetZ = this.albumSelectedTranslate3D_5.OffsetZ;
        }

        private void initialPositionAlbumSelected()
        {
            this.albumSelectedTranslate3D_5.OffsetX = 0;
            this.albumSelectedShadowTranslate3D_5.OffsetX = this.albumSelectedTranslate3D_5.OffsetX;

            this.albumSelectedTranslate3D_5.OffsetZ = 0;
            this.albumSelectedShadowTranslate3D_5.OffsetZ = this.albumSelectedTranslate3D_5.OffsetZ;

            this.albumSelectedRotate3D_5.Angle = 0;
            this.albumSelectedShadowRotate3D_5.Angle = 0;
        }

        private void finalPositionAlbumSelected()
        {
            // Exact end state, independent of how far the last step overshot or which direction
            // was used.
            this.albumSelectedTranslate3D_5.OffsetX = -this.distanceXCenterAlbumSelected;
            this.albumSelectedShadowTranslate3D_5.OffsetX = this.albumSelectedTranslate3D_5.OffsetX;

            this.albumSelectedTranslate3D_5.OffsetZ = 0;
            this.albumSelectedShadowTranslate3D_5.OffsetZ = this.albumSelectedTranslate3D_5.OffsetZ;

            this.albumSelectedRotate3D_5.Angle = this.viewAngleAlbumSelected;
            this.albumSelectedShadowRotate3D_5.Angle = this.viewAngleAlbumSelected;
        }

        /// <summary>
        /// Counterpart of rotateCenterAlbumSelectedLeft: turns back towards 0 and clamps there.
        /// </summary>
        private void rotateCenterAlbumSelectedRight(double angle)
        {
            double previousAngle = this.albumSelectedRotate3D_5.Angle;
            this.albumSelectedRotate3D_5.Angle = this.albumSelectedRotate3D_5.Angle - angle;
            
            if (this.albumSelectedRotate3D_5.Angle < 0)
            {
                this.albumSelectedRotate3D_5.Angle = 0;
            }

            //for some reason, albumSelectedRotate3D_5.Angle sometimes gets NaN :(
            //if this occurs just ignore and keep going.
            if (double.IsNaN(this.albumSelectedRotate3D_5.Angle))
            {
                this.albumSelectedRotate3D_5.Angle = previousAngle;
            }

            this.albumSelectedShadowRotate3D_5.Angle = this.albumSelectedRotate3D_5.Angle;
        }

        private void rotateCenterAlbumSelectedLeft(double angle)
        {
            double previousAngle = this.albumSelectedRotate3D_5.Angle;
            // Example: with a step fraction of 0.02 and a factor of 8.19 the first frame adds 0.02
            // * 8.19 * 50 ≈ 8.2 degrees; later frames add less as the factor shrinks, and the
            // clamp below holds the angle at 50.
            this.albumSelectedRotate3D_5.Angle = this.albumSelectedRotate3D_5.Angle + angle;
            
            if (this.albumSelectedRotate3D_5.Angle > this.viewAngleAlbumSelected)
            {
                this.albumSelectedRotate3D_5.Angle = this.viewAngleAlbumSelected;
            }

            //for some reason, albumSelectedRotate3D_5.Angle sometimes gets NaN :(
            //if this occurs just ignore and keep going.
            if (double.IsNaN(this.albumSelectedRotate3D_5.Angle))
            {
                this.albumSelectedRotate3D_5.Angle = previousAngle;
            }

            this.albumSelectedShadowRotate3D_5.Angle = this.albumSelectedRotate3D_5.Angle;
        }
        #endregion positionAlbumSelected

        #region calculationAlbumSelected
        private double calcOffsetXAlbum(double flowDirection, double distanceX, double percentAnimation, double accelerationFactor)
        {
            double offsetX = 0;

            // The step is proportional to the total distance, not to what remains; the slowdown
            // comes from accelerationFactor. With direction 1, fraction 0.02, distance 2.101 and
            // factor 8.19 the step is about 0.344.
            offsetX = flowDirection * percentAnimation * distanceX * accelerationFactor;

            return offsetX;
        }
        private double calcOffsetYAlbum(double flowDirection, double distanceY, double percentAnimation, double accelerationFactor)
        {
            double offsetY = 0;

            offsetY = flowDirection * percentAnimation * distanceY * accelerationFactor;

            return offsetY;
        }
        private double calcOffsetZAlbum(double flowDirection, double distanceZ, double percentAnimation, double accelerationFactor)
        {
            double offsetZ = 0;

            // The direction does not enter the Z step, and with distanceZCenterAlbumSelected at 0
            // the step is 0.
            offsetZ = percentAnimation * distanceZ * accelerationFactor;

            return offsetZ;
        }      
        private double calcRemainingDistance(double flowDirection, double distance, double percentAnimation, double accelerationFactor)
        {
            double remainingDistance = 0;

            // Same magnitude as the X step, so distanceRemaining tracks the unsigned X travel:
            // 2.101 - 0.344 = 1.757 after the first example frame, after which the factor drops to
            // about 6.09.
            double offset = percentAnimation * distance * accelerationFactor;

            this.distanceRemaining = this.distanceRemaining - offset;
            // Returns the signed step, or 0 once the distance is used up.
            remainingDistance = offset * flowDirection;

            if (this.distanceRemaining < 0)
            {
                remainingDistance = 0;
            }

            return remainingDistance;
        }
        
        private double calcPercentAnimation()
        {
            double percentAnimation = 0;
            // TimeSpan.TicksPerMillisecond is 10,000, so the span is 6,000,000 ticks; a 16 ms
            // frame (160,000 ticks) gives about 0.027.
            long timeFrame = (TimeSpan.TicksPerMillisecond * this.animationTimeTotal);
            long ticks = (System.DateTime.Now.Ticks - animationFrameTicksStart);
            double numerator = System.Convert.ToDouble(ticks);
            double divisor = System.Convert.ToDouble(timeFrame);
            percentAnimation = numerator / divisor;

            return percentAnimation;
        }

        private double calcRotationAngle(double angle, double percentAnimation, double accelerationFactor)
        {
            double rotationAngle = 0;

            // Angle and X steps share percentAnimation * accelerationFactor, so the summed angle
            // reaches the 50 degree clamp in the same frame that distanceRemaining passes zero.
            rotationAngle = percentAnimation * accelerationFactor * angle;

            return rotationAngle;
        }

        #endregion calculationAlbumSelected

        /// <summary>
        /// Setze das Title-Bild in den Texturen der 3D-Objekte
        /// </summary>
        /// <param name="img">Title-Bild</param>
        public void SetAlbumSelectedImage(BitmapImage img)
        {
            try
            {
                // The image and its shadow get the same bitmap; an exception is logged and not
                // rethrown.
                this.albumSelectedImage_5.ImageSource = img;
                this.albumSelectedShadowImage_5.ImageSource = img;
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - AlbumSelectedControl:SetAlbumSelectedImage");
            }
        }

        /// <summary>
        /// Setze oder lese den Flag, ob die Animation beendet worden ist
        /// </summary>
        public bool EndAlbumSelectedAnimation
        {
            // Setting true from outside halts the animation where it is, without the final snap.
            get { return endAlbumSelectedAnimation; }
            set { endAlbumSelectedAnimation = value; }
        }

        /// <summary>
        /// Setze und lese die Richtung in die der Titel hinauslaufen soll
        /// </summary>
        public int MoveAlbumSelectedDirection
        {
            // Used as a multiplier on the X step: 1 moves towards negative X, -1 towards positive
            // X, and other values scale the step. The final snap ignores it.
            get { return moveAlbumSelectedDirection; }
            set { moveAlbumSelectedDirection = value; }
        }




    }
}
