using System;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// Base of the operation classes.
    /// </summary>
    internal abstract class w
    {
    }

    /// <summary>
    /// An operation: a() describes it (rsb:info), n(request) runs it.
    /// </summary>
    internal interface lj
    {
        String a();

        /// <summary>
        /// request carries the inputs and receives the output rows.
        /// </summary>
        void n(lIV request);
    }

    /// <summary>
    /// Receives the JSON parser's events: T when a member or array item starts (arrays items have an
    /// empty name, the document is "json"), V for a value's token text, U when it ends.
    /// </summary>
    internal interface B
    {
        /// <summary>
        /// Each T is matched by a U with the same name after the value's children or its V.
        /// </summary>
        void T(String name);

        void U(String name);

        void V(String value);
    }

    /// <summary>
    /// Handler of the metadata operation's results.
    /// </summary>
    internal interface k
    {
    }
}
