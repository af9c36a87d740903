/*
 * Empty base class that YId, YIh, YIk, YIr and YIs extend.
 */
namespace reo170s
{
internal class YIq{
}
}
