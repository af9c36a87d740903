// Runs first (resource QuaneVan.venn_jq_js): lets venn.js (resource QuaneVan.venn_js, npm
// venn.js 0.2.20 as delivered) load as a CommonJS module into `venn`, and adds the two calls the
// builder's script makes: venn.Problem and venn.overlap. venn.js needs d3 only for its SVG
// chart, so require hands it nothing; console takes its warnings.
var console = { log: function () { } };
var module = {}, exports = {}, venn = exports;
function require() { return {}; }

// Collects the sets and their common-record counts as venn.js's list of areas.
venn.Problem = function () {
    this.ids = {};
    this.areas = [];
};

venn.Problem.prototype.addSet = function (id, name, size) {
    this.ids[name] = String(id);
    this.areas.push({ sets: [String(id)], size: size });
};

// members maps 0, 1[, 2] to the names of the sets that have `size` records in common.
venn.Problem.prototype.addIntersection = function (members, size) {
    var sets = [];
    for (var k in members) sets.push(this.ids[members[k]]);
    this.areas.push({ sets: sets, size: size });
};

// Lays the circles out with venn.js. Returns circles {id: {x, y, r}} and one marker {x, y} per
// area, in the order added (the sets, then the overlaps); an area that venn.js cannot show (no
// common records) is placed at -1, -1.
venn.overlap = function (problem) {
    var layout = venn.normalizeSolution(venn.venn(problem.areas), null),
        centres = venn.computeTextCentres(layout, problem.areas),
        circles = {}, markers = {};
    for (var id in layout) circles[id] = { x: layout[id].x, y: layout[id].y, r: layout[id].radius };
    problem.areas.forEach(function (area) {
        var c = centres[area.sets];
        markers[area.sets] = c.disjoint ? { x: -1, y: -1 } : { x: c.x, y: c.y };
    });
    return { circles: circles, markers: markers };
};
