/*
 * Extension methods that draw small shapes into a CGContext: a capsule-shaped vertical line, a
 * pair of parallel handle bars, and pairs of arrows or triangles facing away from a center. Every
 * shape uses the fill and stroke settings the caller has already put on the context, and the
 * path-based shapes both fill and stroke.
 */
using CoreGraphics;

namespace Playable.Mac.Drawing
{
    public static class GraphicsContext
    {
        /// <summary>
        /// Gap between each padded triangle and the center, so a left and right pair leave 2 points
        /// between them.
        /// </summary>
        private const float _triangleFramePadding = 1f;

        public static void DrawRoundedVerticalLine(this CGContext context, float x, float y, float width, float height)
        {
            var diameter = width;
            var radius = diameter / 2f;
            var endY = y + height;

            // Too short for two end caps: one circle of the line's width is centered vertically,
            // e.g. y 0, width 6, height 4 gives a circle spanning y -1 to 5.
            if (height < diameter)
            {
                var centerY = y + height / 2f;
                var ellipseRect = new CGRect(x, centerY - radius, diameter, diameter);
                context.FillEllipseInRect(ellipseRect);
                return;
            }

            var topEllipseRect = new CGRect(x, y, diameter, diameter);
            context.FillEllipseInRect(topEllipseRect);

            var bottomEllipseRect = new CGRect(x, endY - diameter, diameter, diameter);
            context.FillEllipseInRect(bottomEllipseRect);

            // Otherwise a circle sits at each end and a rectangle joins their centers, e.g. y 0,
            // width 6, height 20 gives circles over 0 to 6 and 14 to 20 and a rectangle from 3 to
            // 17.
            var rectangleY = y + radius;
            var rectangleHeight = height - diameter;
            var rectangle = new CGRect(x, rectangleY, width, rectangleHeight);
            context.FillRect(rectangle);
        }

        public static void DrawVerticalHandle(this CGContext context, float centerX, float centerY, float offsetX,
            float height, float lineWidth)
        {
            // Two bars of lineWidth, each centered offsetX either side of centerX, e.g. centerX
            // 10, offsetX 3, lineWidth 2 fills x 6 to 8 and 12 to 14.
            var lineX = centerX - offsetX - lineWidth / 2;
            var y = centerY - height / 2;

            var rect = new CGRect(lineX, y, lineWidth, height);
            context.FillRect(rect);

            var otherLineX = centerX + offsetX - lineWidth / 2;
            var otherRect = new CGRect(otherLineX, y, lineWidth, height);
            context.FillRect(otherRect);
        }

        public static void DrawLeftRightArrows(this CGContext context, float x, float y, float width, float height)
        {
            DrawLeftArrow(context, x, y, width, height);
            DrawRightArrow(context, x, y, width, height);
        }

        public static void DrawLeftArrow(this CGContext context, float x, float y, float width, float height)
        {
            var endY = y + height;
            var centerX = x + width / 2;
            var centerY = y + height / 2;

            context.BeginPath();
            // The tip is at the left edge's vertical middle and the back edge runs the full height
            // 4 points left of center, so a pair leaves an 8-point gap.
            context.MoveTo(x, centerY);
            context.AddLineToPoint(centerX - 4, y);
            context.AddLineToPoint(centerX - 4, endY);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }

        public static void DrawRightArrow(this CGContext context, float x, float y, float width, float height)
        {
            var endX = x + width;
            var endY = y + height;
            var centerX = x + width / 2;
            var centerY = y + height / 2;

            context.BeginPath();
            context.MoveTo(endX, centerY);
            context.AddLineToPoint(centerX + 4, y);
            context.AddLineToPoint(centerX + 4, endY);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }

        public static void DrawLeftRightTriangles(this CGContext context, float x, float y, float width, float height)
        {
            DrawLeftTriangle(context, x, y, width, height);
            DrawRightTriangle(context, x, y, width, height);
        }
        
        public static void DrawLeftTriangle(this CGContext context, float x, float y, float width, float height)
        {
            var endY = y + height;
            var centerX = x + width / 2;
            
            context.BeginPath();
            // Vertices (x, endY), (centerX - 1, y) and (centerX - 1, endY), e.g. x 0, width 20,
            // height 10 gives (0, 10), (9, 0), (9, 10); the right triangle mirrors this at 11 and
            // 20.
            context.MoveTo(x, endY);
            context.AddLineToPoint(centerX - _triangleFramePadding, y);
            context.AddLineToPoint(centerX - _triangleFramePadding, endY);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }

        public static void DrawRightTriangle(this CGContext context, float x, float y, float width, float height)
        {
            var endX = x + width;
            var endY = y + height;
            var centerX = x + width / 2;
            
            context.BeginPath();
            context.MoveTo(endX, endY);
            context.AddLineToPoint(centerX + _triangleFramePadding, y);
            context.AddLineToPoint(centerX + _triangleFramePadding, endY);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }

        public static void DrawLeftRightTriangles(this CGContext context, float centerX, float topY, float sideLength)
        {
            DrawLeftTriangle(context, centerX, topY, sideLength);
            DrawRightTriangle(context, centerX, topY, sideLength);
        }

        public static void DrawLeftTriangle(this CGContext context, float centerX, float topY, float sideLength)
        {
            context.BeginPath();
            // A right isosceles triangle on the edge at centerX from topY to topY + sideLength,
            // e.g. centerX 10, topY 0, side 4 gives (6, 0), (10, 0), (10, 4); the right one uses
            // 14, so the pair touches with no gap.
            context.MoveTo(centerX - sideLength, topY);
            context.AddLineToPoint(centerX, topY);
            context.AddLineToPoint(centerX, topY + sideLength);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }

        public static void DrawRightTriangle(this CGContext context, float centerX, float topY, float sideLength)
        {
            context.BeginPath();
            context.MoveTo(centerX + sideLength, topY);
            context.AddLineToPoint(centerX, topY);
            context.AddLineToPoint(centerX, topY + sideLength);
            context.ClosePath();
            context.DrawPath(CGPathDrawingMode.FillStroke);
        }
    }
}
