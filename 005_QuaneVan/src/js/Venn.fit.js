// Runs last (resource QuaneVan.Venn_js), after the builder's script has set draw: fits the
// layout to the renderer's 600 by 600 plot with a 30 pixel margin, moving circles and markers
// alike; markers at -1, -1 stay off the plot.
(function () {
    var size = 600, margin = 30, xs = [], ys = [], id, c;
    for (id in draw.circles) {
        c = draw.circles[id];
        xs.push(c.x - c.r, c.x + c.r);
        ys.push(c.y - c.r, c.y + c.r);
    }
    var x0 = Math.min.apply(null, xs), y0 = Math.min.apply(null, ys),
        w = Math.max.apply(null, xs) - x0, h = Math.max.apply(null, ys) - y0,
        s = (size - 2 * margin) / Math.max(w, h),
        dx = (size - w * s) / 2, dy = (size - h * s) / 2;
    function fit(p) {
        p.x = dx + (p.x - x0) * s;
        p.y = dy + (p.y - y0) * s;
    }
    for (id in draw.circles) {
        fit(draw.circles[id]);
        draw.circles[id].r *= s;
    }
    for (id in draw.markers)
        if (draw.markers[id].x !== -1 || draw.markers[id].y !== -1) fit(draw.markers[id]);
})();
