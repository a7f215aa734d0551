// Stands in for a CoreGraphics drawing context: every call is accepted and nothing is drawn.
namespace CoreGraphics
{
    public enum CGLineCap { Butt, Round, Square }
    public enum CGPathDrawingMode { Fill, EOFill, Stroke, FillStroke, EOFillStroke }

    public partial class CGContext
    {
        public void SetFillColor(CGColor color) { }
        public void SetStrokeColor(CGColor color) { }
        public void SetLineWidth(nfloat w) { }
        public void SetLineCap(CGLineCap cap) { }
        public void SetLineDash(nfloat phase, nfloat[] lengths) { }
        public void FillRect(CGRect rect) { }
        public void StrokeRect(CGRect rect) { }
        public void FillEllipseInRect(CGRect rect) { }
        public void BeginPath() { }
        public void MoveTo(nfloat x, nfloat y) { }
        public void AddLineToPoint(nfloat x, nfloat y) { }
        public void ClosePath() { }
        /// <summary>
        /// Nothing is drawn and no path is used up; CoreGraphics empties the current path after
        /// drawing it.
        /// </summary>
        public void DrawPath(CGPathDrawingMode mode) { }
        public void StrokePath() { }
    }
}
