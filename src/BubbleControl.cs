/*
 * A WPF control that draws a speech-bubble outline, a rounded rectangle with a triangular arrow on
 * one side, and exposes the values its template and drawing need as dependency properties. Each
 * property is registered in the static constructor with a change callback. The callback wraps the
 * old and new values into a bubbling routed event, and the numeric properties first pass through a
 * coercion callback that clamps them. Changes to the arrow size, arrow margin, corner radius or
 * orientation call InvalidateVisual, and OnRender then fills and strokes the path that
 * GenerateGeometry builds from the current RenderSize. OnApplyTemplate finds two buttons by part
 * name and turns their clicks into the control's own direct-routed click events.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;

namespace Evritra.Voice.BubbleNotification
{
    /// <summary>
    /// Holds no instance state besides the two template button references; every other value lives
    /// in the dependency property system, so styles, bindings and animations can supply it.
    /// </summary>
    public class BubbleControl : System.Windows.Controls.Control
    {
        #region Property

        #region Property - ImageSource

        /// <summary>
        /// Source 路径和资源位置
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// These static accessors read and write the same dependency property as the instance
        /// property, on whatever element is passed; a null element throws a NullReferenceException
        /// from the GetValue or SetValue call.
        /// </summary>
        public static ImageSource GetImageSource(UIElement element)
        {
            return (ImageSource)element.GetValue(ImageSourceProperty);
        }

        public static void SetImageSource(UIElement element, ImageSource value)
        {
            element.SetValue(ImageSourceProperty, value);
        }

        #endregion

        #region Property - Message

        /// <summary>
        /// Message content
        /// </summary>
        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        /// <summary>  
        /// 获取消息内容
        /// </summary>  
        public static string GetMessage(UIElement element)
        {
            // Returns null when no value has been set, since MessageProperty is registered without
            // a default value.
            return (string)element.GetValue(MessageProperty);
        }

        /// <summary>  
        /// 设置消息内容
        /// </summary>  
        public static void SetMessage(UIElement element, string value)
        {
            element.SetValue(MessageProperty, value);
        }

        #endregion

        #region Property - PrimaryButtonText

        /// <summary>
        /// 主按钮上的文本
        /// </summary>
        public string PrimaryButtonText
        {
            get
            {
                return (string)GetValue(PrimaryButtonTextProperty);
            }
            set
            {
                SetValue(PrimaryButtonTextProperty, value);
            }
        }

        /// <summary>  
        /// 获取主按钮上的文本
        /// </summary>  
        public static string GetPrimaryButtonText(UIElement element)
        {
            return (string)element.GetValue(PrimaryButtonTextProperty);
        }

        /// <summary>  
        /// 设置主按钮上的文本
        /// </summary>  
        public static void SetPrimaryButtonText(UIElement element, string value)
        {
            element.SetValue(PrimaryButtonTextProperty, value);
        }

        #endregion

        #region Property - SecondaryButtonText

        /// <summary>
        /// 次按钮上的文本
        /// </summary>
        public string SecondaryButtonText
        {
            get
            {
                return (string)GetValue(SecondaryButtonTextProperty);
            }
            set
            {
                SetValue(SecondaryButtonTextProperty, value);
            }
        }

        /// <summary>  
        /// 获取次按钮上的文本
        /// </summary>  
        public static string GetSecondaryButtonText(UIElement element)
        {
            return (string)element.GetValue(SecondaryButtonTextProperty);
        }

        /// <summary>  
        /// 设置次按钮上的文本
        /// </summary>  
        public static void SetSecondaryButtonText(UIElement element, string value)
        {
            element.SetValue(SecondaryButtonTextProperty, value);
        }

        #endregion

        #region Property - ArrowDimension

        /// <summary>
        /// 箭头宽度
        /// </summary>
        public double ArrowDimension
        {
            get
            {
                // The unbox to double holds because the property is registered as double and its
                // coercion callback only ever returns a double.
                return (double)GetValue(ArrowDimensionProperty);
            }
            set
            {
                // The value goes through OnArrowDimensionCoerced before it is stored, so setting
                // -4 stores 0 and the change event reports 0 as the new value.
                SetValue(ArrowDimensionProperty, value);
            }
        }

        /// <summary>  
        /// 获取箭头宽度
        /// </summary>  
        public static double GetArrowDimension(UIElement element)
        {
            return (double)element.GetValue(ArrowDimensionProperty);
        }

        /// <summary>  
        /// 设置箭头宽度
        /// </summary>  
        public static void SetArrowDimension(UIElement element, double value)
        {
            element.SetValue(ArrowDimensionProperty, value);
        }

        #endregion

        #region Property - ArrowMargin

        /// <summary>
        /// 该箭头所在绑定的边框两端距离
        /// </summary>
        public double ArrowMargin
        {
            get
            {
                return (double)GetValue(ArrowMarginProperty);
            }
            set
            {
                // This is the straight run between the arrow and the corner at the left end of a
                // horizontal edge or the top end of a vertical edge; it is clamped at 0 like
                // ArrowDimension.
                SetValue(ArrowMarginProperty, value);
            }
        }

        /// <summary>  
        /// 获取该箭头所在绑定的边框两端距离
        /// </summary>  
        public static double GetArrowMargin(UIElement element)
        {
            return (double)element.GetValue(ArrowMarginProperty);
        }

        /// <summary>  
        /// 设置该箭头所在绑定的边框两端距离
        /// </summary>  
        public static void SetArrowMargin(UIElement element, double value)
        {
            element.SetValue(ArrowMarginProperty, value);
        }

        #endregion

        #region Property - CornerRadius

        /// <summary>
        /// 用于设置对话框的圆角距离
        /// </summary>
        public double CornerRadius
        {
            get
            {
                return (double)GetValue(CornerRadiusProperty);
            }
            set
            {
                // Used as both offsets of every quadratic corner curve and clamped at 0; at 0 each
                // corner curve shrinks to a point, giving square corners.
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>  
        /// 获取对话框的圆角距离
        /// </summary>  
        public static double GetCornerRadius(UIElement element)
        {
            return (double)element.GetValue(CornerRadiusProperty);
        }

        /// <summary>  
        /// 设置对话框的圆角距离
        /// </summary>  
        public static void SetCornerRadius(UIElement element, double value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        #endregion

        #region Property - ImageWidth

        /// <summary>
        /// 图像显示宽度
        /// </summary>
        public double ImageWidth
        {
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                // Coerced to at least 10, so setting 4 stores 10; the drawn outline does not
                // depend on this value.
                SetValue(ImageWidthProperty, value);
            }
        }

        /// <summary>  
        /// 获取图像显示宽度
        /// </summary>  
        public static double GetImageWidth(UIElement element)
        {
            return (double)element.GetValue(ImageWidthProperty);
        }

        /// <summary>  
        /// 设置图像显示宽度
        /// </summary>  
        public static void SetImageWidth(UIElement element, double value)
        {
            element.SetValue(ImageWidthProperty, value);
        }

        #endregion

        #region Property - Orientation

        /// <summary>
        /// 带箭头的方向
        /// </summary>
        public ContentAlignment? Orientation
        {
            get
            {
                // Null is a legal value; GenerateGeometry then lays the bubble out as
                // BottomCenter, as it does for any ContentAlignment other than TopCenter,
                // MiddleLeft and MiddleRight.
                return (ContentAlignment?)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>  
        /// 获取箭头方向
        /// </summary>  
        public static ContentAlignment? GetOrientation(UIElement element)
        {
            return (ContentAlignment?)element.GetValue(OrientationProperty);
        }

        /// <summary>  
        /// 设置箭头方向
        /// </summary>  
        public static void SetOrientation(UIElement element, ContentAlignment? value)
        {
            element.SetValue(OrientationProperty, value);
        }

        #endregion

        #endregion

        /// <summary>
        /// Runs once before the type is first used and fills every static readonly property and
        /// event field. Each property is registered just before its changed event, and the
        /// callbacks passed here read those event fields only when a value changes, which cannot
        /// happen before this constructor finishes.
        /// </summary>
        static BubbleControl()
        {
            // No default value is given, so ImageSource, Message and both button texts start as
            // null.
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(BubbleControl), new UIPropertyMetadata(new PropertyChangedCallback(OnImageSourceChanged)));
            ImageSourceChangedEvent = EventManager.RegisterRoutedEvent("ImageSourceChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(BubbleControl));

            MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(BubbleControl), new UIPropertyMetadata(new PropertyChangedCallback(OnMessageChanged)));
            MessageChangedEvent = EventManager.RegisterRoutedEvent("MessageChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(BubbleControl));

            PrimaryButtonTextProperty = DependencyProperty.Register("PrimaryButtonText", typeof(string), typeof(BubbleControl), new UIPropertyMetadata(new PropertyChangedCallback(OnPrimaryButtonTextChanged)));
            PrimaryButtonTextChangedEvent = EventManager.RegisterRoutedEvent("PrimaryButtonTextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(BubbleControl));

            SecondaryButtonTextProperty = DependencyProperty.Register("SecondaryButtonText", typeof(string), typeof(BubbleControl), new UIPropertyMetadata(new PropertyChangedCallback(OnSecondaryButtonTextChanged)));
            SecondaryButtonTextChangedEvent = EventManager.RegisterRoutedEvent("SecondaryButtonTextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(BubbleControl));

            // The default must be a double literal: WPF checks the default against the registered
            // type, and an int 10 would make registration throw. Coercion runs before the change
            // callback, so handlers only see clamped values.
            ArrowDimensionProperty = DependencyProperty.Register("ArrowDimension", typeof(double), typeof(BubbleControl), new UIPropertyMetadata(10.0, new PropertyChangedCallback(OnArrowDimensionChanged), new CoerceValueCallback(OnArrowDimensionCoerced)));
            ArrowDimensionChangedEvent = EventManager.RegisterRoutedEvent("ArrowDimensionChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(BubbleControl));

            ArrowMarginProperty = DependencyProperty.Register("ArrowMargin", typeof(double), typeof(BubbleControl), new UIPropertyMetadata(10.0, new PropertyChangedCallback(OnArrowMarginChanged), new CoerceValueCallback(OnArrowMarginCoerced)));
            ArrowMarginChangedEvent = EventManager.RegisterRoutedEvent("ArrowMarginChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(BubbleControl));

            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(double), typeof(BubbleControl), new UIPropertyMetadata(10.0, new PropertyChangedCallback(OnCornerRadiusChanged), new CoerceValueCallback(OnCornerRadiusCoerced)));
            CornerRadiusChangedEvent = EventManager.RegisterRoutedEvent("CornerRadiusChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(BubbleControl));

            // The default of 30 already lies above the coercion floor of 10.
            ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(BubbleControl), new UIPropertyMetadata(30.0, new PropertyChangedCallback(OnImageWidthChanged), new CoerceValueCallback(OnImageWidthCoerced)));
            ImageWidthChangedEvent = EventManager.RegisterRoutedEvent("ImageWidthChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(BubbleControl));

            // With this default the arrow sits on the bottom edge until Orientation is set.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(ContentAlignment?), typeof(BubbleControl), new UIPropertyMetadata(ContentAlignment.BottomCenter, new PropertyChangedCallback(OnOrientationChanged)));
            OrientationChangedEvent = EventManager.RegisterRoutedEvent("OrientationChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ContentAlignment?>), typeof(BubbleControl));

            // Direct routing means the click events reach only handlers attached to the
            // BubbleControl itself and do not travel to ancestors, unlike the bubbling change
            // events above.
            PrimaryButtonClickedEvent = EventManager.RegisterRoutedEvent("PrimaryButtonClicked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(BubbleControl));
            SecondaryButtonClickedEvent = EventManager.RegisterRoutedEvent("SecondaryButtonClicked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(BubbleControl));

            // Makes the control take its default style and template from a resource keyed by
            // typeof(BubbleControl) instead of the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BubbleControl), new FrameworkPropertyMetadata(typeof(BubbleControl)));
        }

        #region Routed Event - ImageSource

        public static readonly DependencyProperty ImageSourceProperty;

        public static readonly RoutedEvent ImageSourceChangedEvent;

        /// <summary>
        /// Turns the property system's untyped change notification into typed routed event args
        /// tagged with ImageSourceChangedEvent, then hands them to the instance virtual so
        /// subclasses can intercept the change.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<ImageSource> e = new RoutedPropertyChangedEventArgs<ImageSource>((ImageSource)args.OldValue, (ImageSource)args.NewValue, ImageSourceChangedEvent);
            s.OnImageSourceChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<ImageSource> ImageSourceChanged
        {
            add { AddHandler(ImageSourceChangedEvent, value); }
            remove { RemoveHandler(ImageSourceChangedEvent, value); }
        }

        /// <summary>
        /// An override that does not call base stops the ImageSourceChanged event from being
        /// raised.
        /// </summary>
        protected virtual void OnImageSourceChanged(RoutedPropertyChangedEventArgs<ImageSource> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Routed Event - Message

        public static readonly DependencyProperty MessageProperty;

        public static readonly RoutedEvent MessageChangedEvent;

        private static void OnMessageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<string> e = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, MessageChangedEvent);
            s.OnMessageChanged(e);
        }

        /// <summary>
        /// Handlers added here are stored by AddHandler in this instance's routed event handler
        /// store rather than in a delegate field.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<string> MessageChanged
        {
            add { AddHandler(MessageChangedEvent, value); }
            remove { RemoveHandler(MessageChangedEvent, value); }
        }

        /// <summary>
        /// The event bubbles from this control up through its ancestors, so a container can listen
        /// for message changes on every bubble inside it.
        /// </summary>
        protected virtual void OnMessageChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Routed Event - PrimaryButtonText

        public static readonly DependencyProperty PrimaryButtonTextProperty;

        public static readonly RoutedEvent PrimaryButtonTextChangedEvent;

        private static void OnPrimaryButtonTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<string> e = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, PrimaryButtonTextChangedEvent);
            s.OnPrimaryButtonTextChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<string> PrimaryButtonTextChanged
        {
            add { AddHandler(PrimaryButtonTextChangedEvent, value); }
            remove { RemoveHandler(PrimaryButtonTextChangedEvent, value); }
        }

        protected virtual void OnPrimaryButtonTextChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Routed Event - SecondaryButtonText

        public static readonly DependencyProperty SecondaryButtonTextProperty;

        public static readonly RoutedEvent SecondaryButtonTextChangedEvent;

        /// <summary>
        /// Same pattern as the other change callbacks: the cast to BubbleControl assumes the
        /// property changed on a BubbleControl.
        /// </summary>
        private static void OnSecondaryButtonTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<string> e = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, SecondaryButtonTextChangedEvent);
            s.OnSecondaryButtonTextChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<string> SecondaryButtonTextChanged
        {
            add { AddHandler(SecondaryButtonTextChangedEvent, value); }
            remove { RemoveHandler(SecondaryButtonTextChangedEvent, value); }
        }

        protected virtual void OnSecondaryButtonTextChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Routed Event - ArrowDimension

        public static readonly DependencyProperty ArrowDimensionProperty;

        public static readonly RoutedEvent ArrowDimensionChangedEvent;

        /// <summary>
        /// OldValue and NewValue are already coerced values of the registered double type, so the
        /// unboxing here cannot fail.
        /// </summary>
        private static void OnArrowDimensionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, ArrowDimensionChangedEvent);
            s.OnArrowDimensionChanged(e);
        }

        /// <summary>
        /// Rejects, with an ArgumentException, a target that is not a BubbleControl or a value that
        /// is not a boxed double, and otherwise returns max(0, value). NaN is not clamped, because
        /// Math.Max returns NaN when either argument is NaN.
        /// </summary>
        private static object OnArrowDimensionCoerced(DependencyObject obj, object baseValue)
        {
            if (!(obj is BubbleControl))
            {
                throw new ArgumentException("DepedencyObject is wrong type", "obj");
            }

            double value;
            if (baseValue is double)
            {
                value = (double)baseValue;
            }
            else
            {
                throw new ArgumentException("value is wrong type", "baseValue");
            }
            // Keeping the value at or above 0 matters because GenerateGeometry writes it after a
            // literal minus sign, as in " l -{0},{1}"; a negative value would produce a double
            // sign such as --5.
            return Math.Max(0d, value);
        }

        public event RoutedPropertyChangedEventHandler<double> ArrowDimensionChanged
        {
            add { AddHandler(ArrowDimensionChangedEvent, value); }
            remove { RemoveHandler(ArrowDimensionChangedEvent, value); }
        }

        protected virtual void OnArrowDimensionChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
            // The metadata is UIPropertyMetadata without an AffectsRender flag, so this explicit
            // call is what makes OnRender rebuild the outline; without it the old arrow would stay
            // drawn until something else forced a render.
            this.InvalidateVisual(); //重置图像
        }

        #endregion

        #region Routed Event - ArrowMargin

        public static readonly DependencyProperty ArrowMarginProperty;

        public static readonly RoutedEvent ArrowMarginChangedEvent;

        /// <summary>
        /// A margin change reaches subscribers as ArrowMarginChanged and then triggers a redraw
        /// through OnArrowMarginChanged.
        /// </summary>
        private static void OnArrowMarginChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, ArrowMarginChangedEvent);
            s.OnArrowMarginChanged(e);
        }

        /// <summary>
        /// Same checks as OnArrowDimensionCoerced; a negative margin becomes 0, which puts the
        /// arrow right against its corner.
        /// </summary>
        private static object OnArrowMarginCoerced(DependencyObject obj, object baseValue)
        {
            if (!(obj is BubbleControl))
            {
                throw new ArgumentException("DepedencyObject is wrong type", "obj");
            }

            double value;
            if (baseValue is double)
            {
                value = (double)baseValue;
            }
            else
            {
                throw new ArgumentException("value is wrong type", "baseValue");
            }
            return Math.Max(0d, value);
        }

        public event RoutedPropertyChangedEventHandler<double> ArrowMarginChanged
        {
            add { AddHandler(ArrowMarginChangedEvent, value); }
            remove { RemoveHandler(ArrowMarginChangedEvent, value); }
        }

        protected virtual void OnArrowMarginChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
            this.InvalidateVisual(); //重置图像
        }

        #endregion

        #region Routed Event - CornerRadius

        public static readonly DependencyProperty CornerRadiusProperty;

        public static readonly RoutedEvent CornerRadiusChangedEvent;

        private static void OnCornerRadiusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, CornerRadiusChangedEvent);
            s.OnCornerRadiusChanged(e);
        }

        /// <summary>
        /// Same checks and the same zero floor as the arrow coercions.
        /// </summary>
        private static object OnCornerRadiusCoerced(DependencyObject obj, object baseValue)
        {
            if (!(obj is BubbleControl))
            {
                throw new ArgumentException("DepedencyObject is wrong type", "obj");
            }

            double value;
            if (baseValue is double)
            {
                value = (double)baseValue;
            }
            else
            {
                throw new ArgumentException("value is wrong type", "baseValue");
            }

            return Math.Max(0d, value);
        }

        public event RoutedPropertyChangedEventHandler<double> CornerRadiusChanged
        {
            add { AddHandler(CornerRadiusChangedEvent, value); }
            remove { RemoveHandler(CornerRadiusChangedEvent, value); }
        }

        protected virtual void OnCornerRadiusChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
            this.InvalidateVisual(); //重置图像
        }

        #endregion

        #region Routed Event - ImageWidth

        public static readonly DependencyProperty ImageWidthProperty;

        public static readonly RoutedEvent ImageWidthChangedEvent;

        private static void OnImageWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, ImageWidthChangedEvent);
            s.OnImageWidthChanged(e);
        }

        /// <summary>
        /// Same type checks as the other coercions, but with a floor of 10 instead of 0.
        /// </summary>
        private static object OnImageWidthCoerced(DependencyObject obj, object baseValue)
        {
            if (!(obj is BubbleControl))
            {
                throw new ArgumentException("DepedencyObject is wrong type", "obj");
            }

            double value;
            if (baseValue is double)
            {
                value = (double)baseValue;
            }
            else
            {
                throw new ArgumentException("value is wrong type", "baseValue");
            }

            // Example: 4 becomes 10, 10 stays 10 and 45 stays 45.
            return Math.Max(10d, value);
        }

        public event RoutedPropertyChangedEventHandler<double> ImageWidthChanged
        {
            add { AddHandler(ImageWidthChangedEvent, value); }
            remove { RemoveHandler(ImageWidthChangedEvent, value); }
        }

        /// <summary>
        /// Unlike the arrow and corner properties there is no InvalidateVisual here, because
        /// GenerateGeometry never reads ImageWidth.
        /// </summary>
        protected virtual void OnImageWidthChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }

        #endregion

        #region Routed Event - Orientation
        public static readonly DependencyProperty OrientationProperty;

        public static readonly RoutedEvent OrientationChangedEvent;

        /// <summary>
        /// Either value can be null, since the property type is nullable.
        /// </summary>
        private static void OnOrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BubbleControl s = (BubbleControl)obj;
            RoutedPropertyChangedEventArgs<ContentAlignment?> e = new RoutedPropertyChangedEventArgs<ContentAlignment?>((ContentAlignment?)args.OldValue, (ContentAlignment?)args.NewValue, OrientationChangedEvent);
            s.OnOrientationChanged(e);
        }
        /// <summary>
        /// Subscribers receive nullable values, so a handler has to allow for NewValue being null.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<ContentAlignment?> OrientationChanged
        {
            add { AddHandler(OrientationChangedEvent, value); }
            remove { RemoveHandler(OrientationChangedEvent, value); }
        }

        protected virtual void OnOrientationChanged(RoutedPropertyChangedEventArgs<ContentAlignment?> args)
        {
            RaiseEvent(args);
            // Orientation decides which edge carries the arrow and where the path starts, so the
            // whole outline must be rebuilt.
            this.InvalidateVisual(); //重置图像
        }
        #endregion

        #region Routed Event - Button

        public static readonly RoutedEvent PrimaryButtonClickedEvent;
        /// <summary>
        /// 主按钮单击事件
        /// </summary>
        public event RoutedEventHandler PrimaryButtonClicked
        {
            add
            {
                AddHandler(PrimaryButtonClickedEvent, value);
            }
            remove
            {
                RemoveHandler(PrimaryButtonClickedEvent, value);
            }
        }

        /// <summary>
        /// Raises the control's own click event with new args whose source becomes this control, so
        /// the template button's sender and original args are not passed on. Only handlers attached
        /// to this BubbleControl receive it.
        /// </summary>
        private void TemplatePrimaryButtonClicked(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(PrimaryButtonClickedEvent));
        }



        /// <summary>
        /// Registered with Direct routing in the static constructor, like
        /// PrimaryButtonClickedEvent.
        /// </summary>
        public static readonly RoutedEvent SecondaryButtonClickedEvent;

        /// <summary>
        /// 次按钮单击事件
        /// </summary>
        public event RoutedEventHandler SecondaryButtonClicked
        {
            add
            {
                AddHandler(SecondaryButtonClickedEvent, value);
            }
            remove
            {
                RemoveHandler(SecondaryButtonClickedEvent, value);
            }
        }

        /// <summary>
        /// Mirror of TemplatePrimaryButtonClicked for the PART_SecondaryButton template part.
        /// </summary>
        private void TemplateSecondaryButtonClicked(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(SecondaryButtonClickedEvent));
        }

        #endregion

        #region Override - OnApplyTemplate

        /// <summary>
        /// Hold the buttons found in OnApplyTemplate; each is null when the template has no part of
        /// that name or the part is not a Button.
        /// </summary>
        private System.Windows.Controls.Button _primaryButton;
        private System.Windows.Controls.Button _secondaryButton;
        /// <summary>
        /// 模版绑定事件
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast yields null when the part is missing or of another type; then no handler
            // is attached and PrimaryButtonClicked is never raised, though the control still
            // renders.
            _primaryButton = this.GetTemplateChild("PART_PrimaryButton") as System.Windows.Controls.Button;
            if (_primaryButton != null)
            {
                _primaryButton.Click += TemplatePrimaryButtonClicked;
            }
            _secondaryButton = this.GetTemplateChild("PART_SecondaryButton") as System.Windows.Controls.Button;
            if (_secondaryButton != null)
            {
                // The two parts are independent, so a template with only a primary button still
                // forwards that button's clicks.
                _secondaryButton.Click += TemplateSecondaryButtonClicked;
            }
        }

        #endregion

        #region Override - OnRender

        /// <summary>
        /// Draws the bubble outline.
        /// </summary>
        /// <param name="drawingContext">The drawing context</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Runs after each InvalidateVisual and whenever arrange gives the control a new size.
            // Fill and stroke come from the inherited Background and BorderBrush, but only
            // BorderThickness.Left sets the pen width, so the other three sides are ignored.
            base.OnRender(drawingContext);

            // The geometry is rebuilt on every render rather than cached, so it always reflects
            // the current RenderSize and property values.
            drawingContext.DrawGeometry(
                this.Background,
                new System.Windows.Media.Pen(this.BorderBrush, this.BorderThickness.Left),
                this.GenerateGeometry());
        }

        #endregion

        #region Generate Geometry

        /// <summary>
        /// Generate Geometry
        /// </summary>
        /// <returns>A geometry object to be rendered in the custom control's body</returns>
        private Geometry GenerateGeometry()
        {
            // Builds the outline clockwise from relative path commands, so the moves must sum to
            // zero to return to the start. The arrow is a triangle with a base of 2 ×
            // ArrowDimension along one edge and a depth of ArrowDimension, and the body is shrunk
            // by that depth on the arrow's side. Example: with width 200, height 100, CornerRadius
            // 10, ArrowMargin 10, ArrowDimension 10 and the default bottom arrow, the path starts
            // at (0,10), runs along the top to (190,0), down the right side to (200,80), and left
            // along the bottom to (40,90). It then goes down to the tip at (30,100), back up to
            // (20,90), left to (10,90), round the corner to (0,80) and up to (0,10).
            double width, height;
            string topEdge, rightEdge, bottomEdge, leftEdge, startMove;

            // RenderSize is the arranged size; before the first layout pass it is 0 × 0, which
            // with the default values lands in the rectangle fallback below.
            width = RenderSize.Width;
            height = RenderSize.Height;

            // in case rect is too small for drawing the rounded corners and the arrow
            if (width < 2 * this.CornerRadius + this.ArrowMargin + 2 * this.ArrowDimension
                || height < 2 * this.CornerRadius + this.ArrowMargin + 2 * this.ArrowDimension)
            {
                // This is the fallback when corners, margin and arrow cannot fit: a plain closed
                // rectangle. The same sum, 2 × CornerRadius + ArrowMargin + 2 × ArrowDimension, is
                // checked against both sides whatever the orientation. With the defaults it is 50,
                // so a 40 × 100 control gets M 0,0 L 40,0 L 40,100 L 0,100 Z, and a 300 × 45 one
                // falls back too. InvariantCulture keeps a dot as the decimal separator, because a
                // culture that writes 10,5 would split one number into two path coordinates.
                return Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M 0,0 L {0},0 L {1},{2} L 0,{3} Z", width, width, height, height));
            }

            // common parts
            topEdge = string.Format(CultureInfo.InvariantCulture, " q 0,-{0} {1},-{2}", this.CornerRadius, this.CornerRadius, this.CornerRadius);
            // Each corner is a relative quadratic curve whose control point is the sharp corner.
            // With CornerRadius 10, the top-left piece goes from (0,10) to (10,0), bending toward
            // (0,0). topEdge, rightEdge, bottomEdge and leftEdge begin with the top-left,
            // top-right, bottom-right and bottom-left corners, and each later gets the edge that
            // leaves it clockwise appended. startMove holds the starting move.
            rightEdge = string.Format(CultureInfo.InvariantCulture, " q {0},0 {1},{2}", this.CornerRadius, this.CornerRadius, this.CornerRadius);
            bottomEdge = string.Format(CultureInfo.InvariantCulture, " q 0,{0} -{1},{2}", this.CornerRadius, this.CornerRadius, this.CornerRadius);
            leftEdge = string.Format(CultureInfo.InvariantCulture, " q -{0},0 -{1},-{2}", this.CornerRadius, this.CornerRadius, this.CornerRadius);

            // Picks the path's start point, the lower end of the top-left corner. It moves down by
            // ArrowDimension for TopCenter because the body starts below the arrow, and right by
            // ArrowDimension for MiddleLeft because the body starts to the right of it.
            // MiddleRight, BottomCenter, null and any other value start at (0, CornerRadius).
            switch (Orientation)
            {
                case ContentAlignment.TopCenter:
                    startMove = string.Format(CultureInfo.InvariantCulture, "M 0,{0}", this.ArrowDimension + this.CornerRadius);
                    break;
                case ContentAlignment.MiddleLeft:
                    startMove = string.Format(CultureInfo.InvariantCulture, "M {0},{1}", this.ArrowDimension , this.CornerRadius);
                    break;
                default:
                    startMove = string.Format(CultureInfo.InvariantCulture, "M 0,{0}", this.CornerRadius);
                    break;
            }

            switch (Orientation)
            {
                // The top edge carrying the arrow runs ArrowMargin past the top-left corner, up to
                // the tip, down again, then the rest, so the whole edge stays width - 2 ×
                // CornerRadius long. The arrow is not centred: with the numbers above, the tip
                // lands at x = 30, not 100.
                case ContentAlignment.TopCenter:
                    topEdge = topEdge +
                        string.Format(CultureInfo.InvariantCulture, " l {0},0", this.ArrowMargin) +
                        string.Format(CultureInfo.InvariantCulture, " l {0},-{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l {0},{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l {0},0", width - 2 * this.CornerRadius - this.ArrowMargin - 2 * this.ArrowDimension);
                    break;
                // BottomCenter, null and any unhandled value get a straight top edge across the
                // full body width; with width 200 and the other values 10 it runs from (10,0) to
                // (190,0).
                case ContentAlignment.BottomCenter:
                default:
                    topEdge = topEdge +
                        string.Format(CultureInfo.InvariantCulture, " l {0},0", width - 2 * this.CornerRadius);
                    break;
                // A side arrow takes ArrowDimension off the body's width, so the straight top run
                // is shortened by that amount. With width 200 and the other values 10, MiddleLeft
                // runs from (20,0) to (190,0) and MiddleRight from (10,0) to (180,0).
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleRight:
                    topEdge = topEdge +
                        string.Format(CultureInfo.InvariantCulture, " l {0},0", width - 2 * this.CornerRadius - this.ArrowDimension);
                    break;
            }

            switch (Orientation)
            {
                // The right arrow starts ArrowMargin below the top-right corner and its tip
                // reaches x = width. The remainder keeps the whole edge height - 2 × CornerRadius
                // long.
                case ContentAlignment.MiddleRight:
                    // With height 100 and the other values 10, the corner ends at (190,10). The
                    // path then goes down to (190,20), out to the tip at (200,30), back to
                    // (190,40) and down 50 to (190,90).
                    rightEdge = rightEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,{0}", this.ArrowMargin) +
                        string.Format(CultureInfo.InvariantCulture, " l {0},{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l 0,{0}", height - 2 * this.CornerRadius - this.ArrowMargin - 2 * this.ArrowDimension);
                    break;
                // MiddleLeft keeps the full right side of the body, height − 2 × CornerRadius.
                case ContentAlignment.MiddleLeft:
                    rightEdge = rightEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,{0}", height - 2 * this.CornerRadius);
                    break;
                // TopCenter, BottomCenter, null and other values lose ArrowDimension of height to
                // the arrow. For TopCenter the run goes from (width, ArrowDimension +
                // CornerRadius) to (width, height − CornerRadius), and for BottomCenter from
                // (width, CornerRadius) to (width, height − CornerRadius − ArrowDimension).
                default:
                    rightEdge = rightEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,{0}", height - 2 * this.CornerRadius - this.ArrowDimension);
                    break;
            }

            switch (Orientation)
            {
                // With the arrow on top, the bottom edge is a straight run across the full body
                // width.
                case ContentAlignment.TopCenter:
                    bottomEdge = bottomEdge +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},0", width - 2 * this.CornerRadius);
                    break;
                // The bottom arrow is drawn right to left, so the order is the reverse of the top
                // arrow: the long remainder first, then down to the tip and back up, then
                // ArrowMargin. This leaves the arrow next to the bottom-left corner.
                case ContentAlignment.BottomCenter:
                default:
                    bottomEdge = bottomEdge +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},0", width - 2 * this.CornerRadius - this.ArrowMargin - 2 * this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},-{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},0", this.ArrowMargin);
                    break;
                // Side arrows shorten the bottom run by ArrowDimension, matching the top edge, so
                // the horizontal moves still cancel.
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleRight:
                    bottomEdge = bottomEdge +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},0", width - 2 * this.CornerRadius - this.ArrowDimension);
                    break;
            }

            switch (Orientation)
            {
                // The left arrow is drawn bottom to top, so the remainder comes first. With height
                // 100 and the other values 10, the path goes from the corner end (10,90) up to
                // (10,40), out to the tip (0,30), back to (10,20) and up 10 to the start point
                // (10,10).
                case ContentAlignment.MiddleLeft:
                    leftEdge = leftEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,-{0}", height - 2 * this.CornerRadius - this.ArrowMargin - 2 * this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l -{0},-{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l {0},-{1}", this.ArrowDimension, this.ArrowDimension) +
                        string.Format(CultureInfo.InvariantCulture, " l 0,-{0}", this.ArrowMargin);
                    break;
                // MiddleRight keeps the full left side, which ends at the start point (0,
                // CornerRadius).
                case ContentAlignment.MiddleRight:
                    leftEdge = leftEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,-{0}", height - 2 * this.CornerRadius);
                    break;
                // Other orientations shorten the left side by ArrowDimension to match the right
                // side.
                default:
                    leftEdge = leftEdge +
                        string.Format(CultureInfo.InvariantCulture, " l 0,-{0}", height - 2 * this.CornerRadius - this.ArrowDimension);
                    break;
            }

            // Joins the pieces in traversal order. Every move after startMove is relative, so
            // reordering them, or changing one length without its counterpart on the opposite
            // edge, leaves the path ending away from its start. The string has no closing Z, so
            // the outline looks closed only because the last move returns to the start point.
            return Geometry.Parse(startMove + topEdge + rightEdge + bottomEdge + leftEdge);
        }
        #endregion
    }
}
