// STAND-INS (compile only): types and members that only code nothing in the part starts uses
// (009: the formula engine CMV, the chart/comment/style part writers Cxz/CommentsVmlHandler/CfG/
// ExportCellTable, the SSH/PKCS key readers and EC classes, the replication status store's own
// connection, local file and connection keys (Me), the retry wrapper Mx;
// 015: the session cursor sys_identity reads when no results are held). Each member is typed from its
// callers and throws NotSupportedException if it is ever reached; the types on the jobs' paths are
// written out in the other files of this folder.
#pragma warning disable
namespace rxo180C {
  internal partial class CMJ {
    public CMJ(params object[] a) { }
    /// <summary>
    /// Members return dynamic, so any use of a result compiles and the failure comes only when the
    /// member is called.
    /// </summary>
    public static dynamic E(params object[] a) { throw new System.NotSupportedException("CMJ.E"); }
    public static dynamic G(params object[] a) { throw new System.NotSupportedException("CMJ.G"); }
    public static dynamic L(params object[] a) { throw new System.NotSupportedException("CMJ.L"); }
    public static dynamic S(params object[] a) { throw new System.NotSupportedException("CMJ.S"); }
    public static dynamic V(params object[] a) { throw new System.NotSupportedException("CMJ.V"); }
    public static dynamic Y(params object[] a) { throw new System.NotSupportedException("CMJ.Y"); }
    public static dynamic a(params object[] a) { throw new System.NotSupportedException("CMJ.a"); }
    public static dynamic i(params object[] a) { throw new System.NotSupportedException("CMJ.i"); }
    public static dynamic m(params object[] a) { throw new System.NotSupportedException("CMJ.m"); }
    public static dynamic o(params object[] a) { throw new System.NotSupportedException("CMJ.o"); }
    public static dynamic q(params object[] a) { throw new System.NotSupportedException("CMJ.q"); }
    public static dynamic r(params object[] a) { throw new System.NotSupportedException("CMJ.r"); }
    public static dynamic uj(params object[] a) { throw new System.NotSupportedException("CMJ.uj"); }
    public static dynamic w(params object[] a) { throw new System.NotSupportedException("CMJ.w"); }
  }
  internal partial class CMQ {
    public CMQ(params object[] a) { }
    public dynamic K(params object[] a) { throw new System.NotSupportedException("CMQ.K"); }
    public dynamic dJ(params object[] a) { throw new System.NotSupportedException("CMQ.dJ"); }
  }
  internal partial class CMk {
    public CMk(params object[] a) { }
  }
  internal partial class CRu {
    public CRu(params object[] a) { }
    public static dynamic a(params object[] a) { throw new System.NotSupportedException("CRu.a"); }
    public static dynamic r(params object[] a) { throw new System.NotSupportedException("CRu.r"); }
  }
  internal partial class CSJ {
    public CSJ(params object[] a) { }
    /// <summary>
    /// Property setters accept any value and discard it; only reading throws.
    /// </summary>
    public dynamic J { get { throw new System.NotSupportedException("CSJ.J"); } set { } }
    public dynamic U { get { throw new System.NotSupportedException("CSJ.U"); } set { } }
    public dynamic a { get { throw new System.NotSupportedException("CSJ.a"); } set { } }
    public dynamic byy { get { throw new System.NotSupportedException("CSJ.byy"); } set { } }
    public dynamic m { get { throw new System.NotSupportedException("CSJ.m"); } set { } }
  }
  internal partial class CSV {
    public CSV(params object[] a) { }
    public static dynamic F(params object[] a) { throw new System.NotSupportedException("CSV.F"); }
    public static dynamic G(params object[] a) { throw new System.NotSupportedException("CSV.G"); }
    public dynamic K(params object[] a) { throw new System.NotSupportedException("CSV.K"); }
    /// <summary>
    /// Static properties throw on read the same way as instance ones.
    /// </summary>
    public static dynamic O { get { throw new System.NotSupportedException("CSV.O"); } set { } }
    public static dynamic b(params object[] a) { throw new System.NotSupportedException("CSV.b"); }
    public static dynamic bzb { get { throw new System.NotSupportedException("CSV.bzb"); } set { } }
    public static dynamic h { get { throw new System.NotSupportedException("CSV.h"); } set { } }
    public static dynamic i(params object[] a) { throw new System.NotSupportedException("CSV.i"); }
    public static dynamic m(params object[] a) { throw new System.NotSupportedException("CSV.m"); }
    public static dynamic q(params object[] a) { throw new System.NotSupportedException("CSV.q"); }
    public dynamic xM(params object[] a) { throw new System.NotSupportedException("CSV.xM"); }
  }
  internal partial class CSe {
    public CSe(params object[] a) { }
    public dynamic J { get { throw new System.NotSupportedException("CSe.J"); } set { } }
    public dynamic O { get { throw new System.NotSupportedException("CSe.O"); } set { } }
    public dynamic cak { get { throw new System.NotSupportedException("CSe.cak"); } set { } }
    public dynamic cal { get { throw new System.NotSupportedException("CSe.cal"); } set { } }
    public dynamic l { get { throw new System.NotSupportedException("CSe.l"); } set { } }
    public dynamic s { get { throw new System.NotSupportedException("CSe.s"); } set { } }
    public dynamic y { get { throw new System.NotSupportedException("CSe.y"); } set { } }
  }
  internal partial class CWl {
    public CWl(params object[] a) { }
  }
  internal partial class CaG : CaI {
    /// <summary>
    /// Both implicit conversions throw, so assigning a CaG where a CaR or CaS is expected compiles
    /// but fails when reached.
    /// </summary>
    public static implicit operator CaR(CaG v) { throw new System.NotSupportedException("CaG as CaR"); }
    public static implicit operator CaS(CaG v) { throw new System.NotSupportedException("CaG as CaS"); }
    public CaG(params object[] a) { }
    public dynamic Clone(params object[] a) { throw new System.NotSupportedException("CaG.Clone"); }
    public static dynamic N { get { throw new System.NotSupportedException("CaG.N"); } set { } }
    public dynamic OR(params object[] a) { throw new System.NotSupportedException("CaG.OR"); }
    public dynamic Os(params object[] a) { throw new System.NotSupportedException("CaG.Os"); }
    public dynamic o(params object[] a) { throw new System.NotSupportedException("CaG.o"); }
    public dynamic pk(params object[] a) { throw new System.NotSupportedException("CaG.pk"); }
    public dynamic pp(params object[] a) { throw new System.NotSupportedException("CaG.pp"); }
    public dynamic px(params object[] a) { throw new System.NotSupportedException("CaG.px"); }
    public static dynamic u { get { throw new System.NotSupportedException("CaG.u"); } set { } }
  }
  internal partial class CaI {
    public CaI(params object[] a) { }
    public dynamic G(params object[] a) { throw new System.NotSupportedException("CaI.G"); }
  }
  internal partial class CaR {
    public CaR(params object[] a) { }
    public dynamic OR(params object[] a) { throw new System.NotSupportedException("CaR.OR"); }
    public dynamic S(params object[] a) { throw new System.NotSupportedException("CaR.S"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("CaR.V"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("CaR.a"); }
    public dynamic m(params object[] a) { throw new System.NotSupportedException("CaR.m"); }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("CaR.w"); }
  }
  internal partial class CaS {
    public CaS(params object[] a) { }
    public dynamic K(params object[] a) { throw new System.NotSupportedException("CaS.K"); }
  }
  internal partial class CaW {
    public CaW(params object[] a) { }
  }
  internal partial class CeC {
    public CeC(params object[] a) { }
  }
  internal partial class CeD {
    public CeD(params object[] a) { }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("CeD.N"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("CeD.a"); }
  }
  internal partial class CeH : System.Exception {
    /// <summary>
    /// Derives from System.Exception, so it can be thrown and caught; its members still throw
    /// NotSupportedException.
    /// </summary>
    public CeH(params object[] a) { }
    public dynamic T(params object[] a) { throw new System.NotSupportedException("CeH.T"); }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("CeH.w"); }
  }
  internal partial class CeI {
    public CeI(params object[] a) { }
    public dynamic pJ(params object[] a) { throw new System.NotSupportedException("CeI.pJ"); }
    public dynamic pc(params object[] a) { throw new System.NotSupportedException("CeI.pc"); }
  }
  internal partial class CeJ {
    public CeJ(params object[] a) { }
  }
  internal partial class CeO {
    public CeO(params object[] a) { }
  }
  internal partial class CeQ {
    public CeQ(params object[] a) { }
    public static dynamic Y { get { throw new System.NotSupportedException("CeQ.Y"); } set { } }
  }
  internal partial class CeR {
    public CeR(params object[] a) { }
    public dynamic o(params object[] a) { throw new System.NotSupportedException("CeR.o"); }
  }
  internal partial class CeS {
    public CeS(params object[] a) { }
    public dynamic X(params object[] a) { throw new System.NotSupportedException("CeS.X"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("CeS.b"); }
    public dynamic j(params object[] a) { throw new System.NotSupportedException("CeS.j"); }
  }
  internal partial class CeV {
    public CeV(params object[] a) { }
  }
  internal partial class CeY {
    public CeY(params object[] a) { }
  }
  internal partial class Cee {
    public Cee(params object[] a) { }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("Cee.w"); }
  }
  internal partial class Cep {
    public Cep(params object[] a) { }
    public static dynamic Y(params object[] a) { throw new System.NotSupportedException("Cep.Y"); }
  }
  internal partial class Cet {
    public Cet(params object[] a) { }
    public static dynamic cfg { get { throw new System.NotSupportedException("Cet.cfg"); } set { } }
    public static dynamic l { get { throw new System.NotSupportedException("Cet.l"); } set { } }
    public static dynamic p { get { throw new System.NotSupportedException("Cet.p"); } set { } }
    public static dynamic u { get { throw new System.NotSupportedException("Cet.u"); } set { } }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("Cet.w"); }
  }
  internal partial class CfC {
    public CfC(params object[] a) { }
    public dynamic C { get { throw new System.NotSupportedException("CfC.C"); } set { } }
    public dynamic F { get { throw new System.NotSupportedException("CfC.F"); } set { } }
    public dynamic L { get { throw new System.NotSupportedException("CfC.L"); } set { } }
    public dynamic b { get { throw new System.NotSupportedException("CfC.b"); } set { } }
    public dynamic i { get { throw new System.NotSupportedException("CfC.i"); } set { } }
    public dynamic n { get { throw new System.NotSupportedException("CfC.n"); } set { } }
    public dynamic s { get { throw new System.NotSupportedException("CfC.s"); } set { } }
    public dynamic w { get { throw new System.NotSupportedException("CfC.w"); } set { } }
    public dynamic x { get { throw new System.NotSupportedException("CfC.x"); } set { } }
  }
  internal partial class CfI {
    public CfI(params object[] a) { }
    public dynamic S { get { throw new System.NotSupportedException("CfI.S"); } set { } }
    public dynamic U { get { throw new System.NotSupportedException("CfI.U"); } set { } }
    public dynamic b { get { throw new System.NotSupportedException("CfI.b"); } set { } }
    public dynamic e { get { throw new System.NotSupportedException("CfI.e"); } set { } }
    public dynamic l { get { throw new System.NotSupportedException("CfI.l"); } set { } }
    public dynamic n { get { throw new System.NotSupportedException("CfI.n"); } set { } }
    public dynamic u { get { throw new System.NotSupportedException("CfI.u"); } set { } }
    public dynamic v { get { throw new System.NotSupportedException("CfI.v"); } set { } }
  }
  internal partial class CfJ {
    public CfJ(params object[] a) { }
  }
  internal partial class CfN {
    public CfN(params object[] a) { }
    public dynamic C(params object[] a) { throw new System.NotSupportedException("CfN.C"); }
    public dynamic q(params object[] a) { throw new System.NotSupportedException("CfN.q"); }
    public dynamic r(params object[] a) { throw new System.NotSupportedException("CfN.r"); }
    public dynamic u(params object[] a) { throw new System.NotSupportedException("CfN.u"); }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("CfN.w"); }
  }
  internal partial class CfO {
    public CfO(params object[] a) { }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("CfO.N"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("CfO.V"); }
    public dynamic j(params object[] a) { throw new System.NotSupportedException("CfO.j"); }
    public dynamic m(params object[] a) { throw new System.NotSupportedException("CfO.m"); }
    public dynamic q(params object[] a) { throw new System.NotSupportedException("CfO.q"); }
  }
  internal partial class CfR {
    public CfR(params object[] a) { }
    public dynamic C(params object[] a) { throw new System.NotSupportedException("CfR.C"); }
    public dynamic E(params object[] a) { throw new System.NotSupportedException("CfR.E"); }
    public dynamic F(params object[] a) { throw new System.NotSupportedException("CfR.F"); }
    public dynamic P(params object[] a) { throw new System.NotSupportedException("CfR.P"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("CfR.V"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("CfR.b"); }
  }
  internal partial class CfS {
    public CfS(params object[] a) { }
    public dynamic D { get { throw new System.NotSupportedException("CfS.D"); } set { } }
    public dynamic J { get { throw new System.NotSupportedException("CfS.J"); } set { } }
    public dynamic K { get { throw new System.NotSupportedException("CfS.K"); } set { } }
    public dynamic L { get { throw new System.NotSupportedException("CfS.L"); } set { } }
    public dynamic M { get { throw new System.NotSupportedException("CfS.M"); } set { } }
    public dynamic P { get { throw new System.NotSupportedException("CfS.P"); } set { } }
    public dynamic Q { get { throw new System.NotSupportedException("CfS.Q"); } set { } }
    public dynamic V { get { throw new System.NotSupportedException("CfS.V"); } set { } }
    public dynamic X { get { throw new System.NotSupportedException("CfS.X"); } set { } }
    public dynamic Y { get { throw new System.NotSupportedException("CfS.Y"); } set { } }
    public dynamic a { get { throw new System.NotSupportedException("CfS.a"); } set { } }
    public dynamic b { get { throw new System.NotSupportedException("CfS.b"); } set { } }
    public dynamic f { get { throw new System.NotSupportedException("CfS.f"); } set { } }
    public dynamic g { get { throw new System.NotSupportedException("CfS.g"); } set { } }
    public dynamic h { get { throw new System.NotSupportedException("CfS.h"); } set { } }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("CfS.i"); }
    public dynamic j { get { throw new System.NotSupportedException("CfS.j"); } set { } }
    public dynamic l { get { throw new System.NotSupportedException("CfS.l"); } set { } }
    public dynamic m { get { throw new System.NotSupportedException("CfS.m"); } set { } }
    public dynamic o { get { throw new System.NotSupportedException("CfS.o"); } set { } }
    public dynamic t { get { throw new System.NotSupportedException("CfS.t"); } set { } }
    public dynamic u { get { throw new System.NotSupportedException("CfS.u"); } set { } }
    public dynamic v { get { throw new System.NotSupportedException("CfS.v"); } set { } }
    public dynamic w { get { throw new System.NotSupportedException("CfS.w"); } set { } }
    public dynamic x { get { throw new System.NotSupportedException("CfS.x"); } set { } }
  }
  internal partial class CfW {
    public CfW(params object[] a) { }
    public dynamic E { get { throw new System.NotSupportedException("CfW.E"); } set { } }
    public dynamic M { get { throw new System.NotSupportedException("CfW.M"); } set { } }
    public dynamic X { get { throw new System.NotSupportedException("CfW.X"); } set { } }
    public dynamic k { get { throw new System.NotSupportedException("CfW.k"); } set { } }
  }
  internal partial class CfY {
    public CfY(params object[] a) { }
    public dynamic F(params object[] a) { throw new System.NotSupportedException("CfY.F"); }
    public dynamic L(params object[] a) { throw new System.NotSupportedException("CfY.L"); }
    public dynamic P(params object[] a) { throw new System.NotSupportedException("CfY.P"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("CfY.a"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("CfY.b"); }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("CfY.i"); }
  }
  internal partial class Cfb {
    public Cfb(params object[] a) { }
    public dynamic G(params object[] a) { throw new System.NotSupportedException("Cfb.G"); }
    public dynamic L(params object[] a) { throw new System.NotSupportedException("Cfb.L"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("Cfb.V"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("Cfb.a"); }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("Cfb.i"); }
    public dynamic r(params object[] a) { throw new System.NotSupportedException("Cfb.r"); }
  }
  internal partial class CkD {
    public CkD(params object[] a) { }
  }
  internal partial class CkQ {
    public CkQ(params object[] a) { }
  }
  internal partial class CkV {
    public CkV(params object[] a) { }
  }
  internal partial class Ckk {
    public Ckk(params object[] a) { }
  }
  internal partial class Ckt {
    public Ckt(params object[] a) { }
  }
  internal partial class Ckx {
    public Ckx(params object[] a) { }
    public static dynamic Y(params object[] a) { throw new System.NotSupportedException("Ckx.Y"); }
    public static dynamic r(params object[] a) { throw new System.NotSupportedException("Ckx.r"); }
    public dynamic xp(params object[] a) { throw new System.NotSupportedException("Ckx.xp"); }
    public dynamic xx(params object[] a) { throw new System.NotSupportedException("Ckx.xx"); }
  }
  internal partial class CpC<T0,T1> {
    public CpC(params object[] a) { }
    public dynamic D(params object[] a) { throw new System.NotSupportedException("CpC.D"); }
    public dynamic F(params object[] a) { throw new System.NotSupportedException("CpC.F"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("CpC.b"); }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("CpC.i"); }
    public dynamic m(params object[] a) { throw new System.NotSupportedException("CpC.m"); }
    public dynamic o(params object[] a) { throw new System.NotSupportedException("CpC.o"); }
    public dynamic u(params object[] a) { throw new System.NotSupportedException("CpC.u"); }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("CpC.w"); }
  }
  internal partial class CpN {
    public CpN(params object[] a) { }
    public dynamic S(params object[] a) { throw new System.NotSupportedException("CpN.S"); }
    public dynamic T(params object[] a) { throw new System.NotSupportedException("CpN.T"); }
  }
  internal partial class CuO {
    public CuO(params object[] a) { }
  }
  internal partial class CxH {
    public CxH(params object[] a) { }
    public dynamic D(params object[] a) { throw new System.NotSupportedException("CxH.D"); }
    public dynamic F(params object[] a) { throw new System.NotSupportedException("CxH.F"); }
    public dynamic G(params object[] a) { throw new System.NotSupportedException("CxH.G"); }
    public dynamic K(params object[] a) { throw new System.NotSupportedException("CxH.K"); }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("CxH.N"); }
    public dynamic P(params object[] a) { throw new System.NotSupportedException("CxH.P"); }
    public dynamic S(params object[] a) { throw new System.NotSupportedException("CxH.S"); }
    public static dynamic U { get { throw new System.NotSupportedException("CxH.U"); } set { } }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("CxH.V"); }
    public dynamic X(params object[] a) { throw new System.NotSupportedException("CxH.X"); }
    public dynamic Z(params object[] a) { throw new System.NotSupportedException("CxH.Z"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("CxH.a"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("CxH.b"); }
    public dynamic h(params object[] a) { throw new System.NotSupportedException("CxH.h"); }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("CxH.i"); }
    public dynamic j(params object[] a) { throw new System.NotSupportedException("CxH.j"); }
    public dynamic r(params object[] a) { throw new System.NotSupportedException("CxH.r"); }
    public dynamic rA(params object[] a) { throw new System.NotSupportedException("CxH.rA"); }
    public dynamic rB(params object[] a) { throw new System.NotSupportedException("CxH.rB"); }
    public dynamic rG(params object[] a) { throw new System.NotSupportedException("CxH.rG"); }
    public dynamic rJ(params object[] a) { throw new System.NotSupportedException("CxH.rJ"); }
    public dynamic rM(params object[] a) { throw new System.NotSupportedException("CxH.rM"); }
    public dynamic rP(params object[] a) { throw new System.NotSupportedException("CxH.rP"); }
    public dynamic rQ(params object[] a) { throw new System.NotSupportedException("CxH.rQ"); }
    public dynamic rW(params object[] a) { throw new System.NotSupportedException("CxH.rW"); }
    public dynamic rc(params object[] a) { throw new System.NotSupportedException("CxH.rc"); }
    public dynamic re(params object[] a) { throw new System.NotSupportedException("CxH.re"); }
    public dynamic rf(params object[] a) { throw new System.NotSupportedException("CxH.rf"); }
    public dynamic rh(params object[] a) { throw new System.NotSupportedException("CxH.rh"); }
    public dynamic rr(params object[] a) { throw new System.NotSupportedException("CxH.rr"); }
    public dynamic rt(params object[] a) { throw new System.NotSupportedException("CxH.rt"); }
    public dynamic rv(params object[] a) { throw new System.NotSupportedException("CxH.rv"); }
    public dynamic tD(params object[] a) { throw new System.NotSupportedException("CxH.tD"); }
    public dynamic tF(params object[] a) { throw new System.NotSupportedException("CxH.tF"); }
    public dynamic tH(params object[] a) { throw new System.NotSupportedException("CxH.tH"); }
    public dynamic tK(params object[] a) { throw new System.NotSupportedException("CxH.tK"); }
    public dynamic tO(params object[] a) { throw new System.NotSupportedException("CxH.tO"); }
    public dynamic tQ(params object[] a) { throw new System.NotSupportedException("CxH.tQ"); }
    public dynamic tS(params object[] a) { throw new System.NotSupportedException("CxH.tS"); }
    public dynamic te(params object[] a) { throw new System.NotSupportedException("CxH.te"); }
    public dynamic tg(params object[] a) { throw new System.NotSupportedException("CxH.tg"); }
    public dynamic ti(params object[] a) { throw new System.NotSupportedException("CxH.ti"); }
    public dynamic tl(params object[] a) { throw new System.NotSupportedException("CxH.tl"); }
    public dynamic tt(params object[] a) { throw new System.NotSupportedException("CxH.tt"); }
    public dynamic tw(params object[] a) { throw new System.NotSupportedException("CxH.tw"); }
    public dynamic ty(params object[] a) { throw new System.NotSupportedException("CxH.ty"); }
    public dynamic u(params object[] a) { throw new System.NotSupportedException("CxH.u"); }
  }
  internal partial class CxQ {
    public CxQ(params object[] a) { }
    public dynamic B { get { throw new System.NotSupportedException("CxQ.B"); } set { } }
    public dynamic D(params object[] a) { throw new System.NotSupportedException("CxQ.D"); }
    public static dynamic U { get { throw new System.NotSupportedException("CxQ.U"); } set { } }
    public dynamic V { get { throw new System.NotSupportedException("CxQ.V"); } set { } }
    public dynamic s { get { throw new System.NotSupportedException("CxQ.s"); } set { } }
    public dynamic x { get { throw new System.NotSupportedException("CxQ.x"); } set { } }
  }
  internal partial class CxR {
    public CxR(params object[] a) { }
  }
  internal partial class CxV {
    public CxV(params object[] a) { }
    public dynamic cW(params object[] a) { throw new System.NotSupportedException("CxV.cW"); }
    public dynamic ce(params object[] a) { throw new System.NotSupportedException("CxV.ce"); }
    public dynamic xv(params object[] a) { throw new System.NotSupportedException("CxV.xv"); }
  }
  internal partial class Cxe {
    public Cxe(params object[] a) { }
  }
  internal partial class Cxp {
    public Cxp(params object[] a) { }
    public dynamic C(params object[] a) { throw new System.NotSupportedException("Cxp.C"); }
    public dynamic E(params object[] a) { throw new System.NotSupportedException("Cxp.E"); }
    public dynamic T(params object[] a) { throw new System.NotSupportedException("Cxp.T"); }
    public dynamic q(params object[] a) { throw new System.NotSupportedException("Cxp.q"); }
    public dynamic w(params object[] a) { throw new System.NotSupportedException("Cxp.w"); }
  }
  internal partial class CzC {
    public CzC(params object[] a) { }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("CzC.a"); }
    public dynamic i(params object[] a) { throw new System.NotSupportedException("CzC.i"); }
  }
  internal partial class CzO {
    public CzO(params object[] a) { }
    public dynamic G(params object[] a) { throw new System.NotSupportedException("CzO.G"); }
    public dynamic T(params object[] a) { throw new System.NotSupportedException("CzO.T"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("CzO.V"); }
  }
  internal partial class CzR {
    public CzR(params object[] a) { }
  }
  internal partial class CzW {
    public CzW(params object[] a) { }
    public dynamic Q { get { throw new System.NotSupportedException("CzW.Q"); } set { } }
    public dynamic q(params object[] a) { throw new System.NotSupportedException("CzW.q"); }
  }
  internal partial class Mk {
    public Mk(params object[] a) { }
    public static dynamic C { get { throw new System.NotSupportedException("Mk.C"); } set { } }
  }
  internal partial class NkV {
    public NkV(params object[] a) { }
    public static dynamic F { get { throw new System.NotSupportedException("NkV.F"); } set { } }
  }
  internal partial class OCM {
    public OCM(params object[] a) { }
    public dynamic Add(params object[] a) { throw new System.NotSupportedException("OCM.Add"); }
    public dynamic Clear(params object[] a) { throw new System.NotSupportedException("OCM.Clear"); }
    public dynamic Contains(params object[] a) { throw new System.NotSupportedException("OCM.Contains"); }
    public dynamic Count { get { throw new System.NotSupportedException("OCM.Count"); } set { } }
    public dynamic L(params object[] a) { throw new System.NotSupportedException("OCM.L"); }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("OCM.N"); }
    public dynamic Remove(params object[] a) { throw new System.NotSupportedException("OCM.Remove"); }
    public dynamic h(params object[] a) { throw new System.NotSupportedException("OCM.h"); }
    public dynamic m(params object[] a) { throw new System.NotSupportedException("OCM.m"); }
  }
  internal partial class OCY {
    public OCY(params object[] a) { }
    public dynamic C(params object[] a) { throw new System.NotSupportedException("OCY.C"); }
    public dynamic E(params object[] a) { throw new System.NotSupportedException("OCY.E"); }
    public dynamic HU(params object[] a) { throw new System.NotSupportedException("OCY.HU"); }
    public dynamic HW(params object[] a) { throw new System.NotSupportedException("OCY.HW"); }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("OCY.N"); }
    public dynamic P(params object[] a) { throw new System.NotSupportedException("OCY.P"); }
    public dynamic T(params object[] a) { throw new System.NotSupportedException("OCY.T"); }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("OCY.V"); }
    public dynamic Y(params object[] a) { throw new System.NotSupportedException("OCY.Y"); }
    public dynamic a(params object[] a) { throw new System.NotSupportedException("OCY.a"); }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("OCY.b"); }
    public dynamic r(params object[] a) { throw new System.NotSupportedException("OCY.r"); }
  }
  internal partial class OIR {
    public OIR(params object[] a) { }
    public static dynamic o(params object[] a) { throw new System.NotSupportedException("OIR.o"); }
  }
  internal partial class OIa {
    public OIa(params object[] a) { }
    public static dynamic L(params object[] a) { throw new System.NotSupportedException("OIa.L"); }
  }
  internal partial class OIb {
    public OIb(params object[] a) { }
    public static dynamic L(params object[] a) { throw new System.NotSupportedException("OIb.L"); }
    public static dynamic P(params object[] a) { throw new System.NotSupportedException("OIb.P"); }
    public static dynamic T(params object[] a) { throw new System.NotSupportedException("OIb.T"); }
    public static dynamic UI(params object[] a) { throw new System.NotSupportedException("OIb.UI"); }
    public static dynamic Uf(params object[] a) { throw new System.NotSupportedException("OIb.Uf"); }
    public static dynamic cE(params object[] a) { throw new System.NotSupportedException("OIb.cE"); }
  }
  internal partial class OIu : System.Exception {
    public OIu(params object[] a) { }
  }
  internal partial class OJW {
    public OJW(params object[] a) { }
    public static dynamic q(params object[] a) { throw new System.NotSupportedException("OJW.q"); }
  }
  internal partial class OJa {
    public OJa(params object[] a) { }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("OJa.V"); }
    public dynamic kO(params object[] a) { throw new System.NotSupportedException("OJa.kO"); }
  }
  internal partial class OWC {
    public OWC(params object[] a) { }
    public dynamic Bd(params object[] a) { throw new System.NotSupportedException("OWC.Bd"); }
    public dynamic Bl(params object[] a) { throw new System.NotSupportedException("OWC.Bl"); }
    public dynamic h(params object[] a) { throw new System.NotSupportedException("OWC.h"); }
    public dynamic vC(params object[] a) { throw new System.NotSupportedException("OWC.vC"); }
    public dynamic vP(params object[] a) { throw new System.NotSupportedException("OWC.vP"); }
    public dynamic vb(params object[] a) { throw new System.NotSupportedException("OWC.vb"); }
  }
  internal partial class Okb {
    public Okb(params object[] a) { }
    public static dynamic m(params object[] a) { throw new System.NotSupportedException("Okb.m"); }
  }
  internal partial class OuR {
    public OuR(params object[] a) { }
    public dynamic F(params object[] a) { throw new System.NotSupportedException("OuR.F"); }
    public dynamic N(params object[] a) { throw new System.NotSupportedException("OuR.N"); }
    public dynamic h(params object[] a) { throw new System.NotSupportedException("OuR.h"); }
  }
  internal partial class Vx {
    public Vx(params object[] a) { }
    public dynamic fp(params object[] a) { throw new System.NotSupportedException("Vx.fp"); }
    public dynamic fx(params object[] a) { throw new System.NotSupportedException("Vx.fx"); }
  }
  internal partial class WW : System.Exception {
    public WW(params object[] a) { }
  }
  internal partial class YM {
    public YM(params object[] a) { }
    public dynamic V(params object[] a) { throw new System.NotSupportedException("YM.V"); }
  }
  internal partial class YQ {
    public YQ(params object[] a) { }
    public static dynamic q(params object[] a) { throw new System.NotSupportedException("YQ.q"); }
  }
  internal partial class Ye {
    public Ye(params object[] a) { }
    public dynamic C { get { throw new System.NotSupportedException("Ye.C"); } set { } }
    public dynamic t { get { throw new System.NotSupportedException("Ye.t"); } set { } }
  }
  internal partial class Yx {
    public Yx(params object[] a) { }
    public dynamic b(params object[] a) { throw new System.NotSupportedException("Yx.b"); }
    public dynamic m(params object[] a) { throw new System.NotSupportedException("Yx.m"); }
  }
  internal partial class bD {
    public bD(params object[] a) { }
    public dynamic K(params object[] a) { throw new System.NotSupportedException("bD.K"); }
  }
}
