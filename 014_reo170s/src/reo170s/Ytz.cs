/*
 * Runs a connector operation named by the Operation parameter of c and reshapes the part rows it
 * returns. ff picks a new B for each recognised name in w. For the two set operations it first
 * rewrites the flags or labels input into one space-separated "flags" parameter on c. Any other
 * non-empty name throws. A non-null B is then passed with c and this instance to I.fJ. vr copies
 * the pop: or imap: and part: values of a GetPart row to plain keys, calls cm with the wildcard
 * patterns and always finishes with I.tr.
 */
using System;
namespace reo170s
{
       using CData;
    internal class Ytz : YtG, IX, qM
       {
           public void ff(Iee input)
          {
               O(input);
               // w comes from c's Operation value through nL.Dp with "" as its second argument; vr
               // reads w again for each row, so its value must hold between the two calls.
               w = nL.Dp(c.cb("Operation"), "");
               // The names are tested in this order with Irc.k, and the first match decides B.
               bool test = !Irc.k(w, "imapGetPart");
               if (!test)
              {
                   B = new YYM();
              }

               else
              {
                   test = !Irc.k(w, "popGetPart");
                   if (!test)
                  {
                       B = new YId();
                  }

                   else
                  {
                       test = !Irc.k(w, "imapConnect");
                       if (!test)
                      {
                           B = new YIG();
                      }

                       else
                      {
                           test = !Irc.k(w, "imapDisconnect");
                           if (!test)
                          {
                               B = new YYY();
                          }

                           else
                          {
                               test = !Irc.k(w, "popConnect");
                               if (!test)
                              {
                                   B = new YIs();
                              }

                               else
                              {
                                   test = !Irc.k(w, "popDisconnect");
                                   if (!test)
                                  {
                                       B = new YIk();
                                  }

                                   else
                                  {
                                       test = !Irc.k(w, "imapSetFlags");
                                       if (!test)
                                      {
                                           // Each element from nL.Dq gets a leading backslash (the
                                           // C# literal "\\" is one backslash), and elements are
                                           // joined by single spaces. For example, Seen and
                                           // Flagged give "\Seen \Flagged", which replaces the
                                           // "flags" value on c.
                                           Irv builder = new Irv();
                                           string[] flags = nL.Dq(input.to("flags"), ",");
                                           int index = 0;
                                           while (index < flags.Length)
                                          {
                                               builder.cP(builder.V() == 0 ? "\\" + flags[index] : " \\" + flags[index]);
                                               index++;
                                          }

                                           c.qr("flags", builder.ToString());
                                           B = new YYh();
                                      }

                                       else
                                      {
                                           test = !Irc.k(w, "imapSetLabels");
                                           if (!test)
                                          {
                                               // Labels are joined the same way but without
                                               // backslashes, and are stored under the "flags" key,
                                               // not "labels"; for example, Work and Home give
                                               // "Work Home".
                                               Irv builder = new Irv();
                                               string[] labels = nL.Dq(input.to("labels"), ",");
                                               int index = 0;
                                               while (index < labels.Length)
                                              {
                                                   builder.cP(builder.V() == 0 ? labels[index] : " " + labels[index]);
                                                   index++;
                                              }

                                               c.qr("flags", builder.ToString());
                                               B = new YYP();
                                          }

                                           else
                                          {
                                               test = !Irc.k(w, "imapMoveEmails");
                                               if (!test)
                                              {
                                                   B = new YYU();
                                              }

                                               else
                                              {
                                                   // An empty w raises no error and assigns no B here,
                                                   // so fJ below runs only if B already holds a value.
                                                   test = w.Equals("");
                                                   if (!test)
                                                  {
                                                       string category = "AdoCore";
                                                       string message = "The operation {0} has not been mapped.";
                                                       object[] args = new object[1];
                                                       args[0] = w;
                                                       // The message's {0} is filled with the unrecognised
                                                       // operation name.
                                                       throw YYv.I(category, message, args);
                                                  }
                                              }
                                          }
                                      }
                                  }
                              }
                          }
                      }
                  }
              }

               test = B == null;
               if (!test)
              {
                   this.I.fJ(B, c, (qM)this);
              }
          }

           /// <summary>
           /// vr tests w with string.Equals, which is ordinal and case-sensitive, where ff used
           /// Irc.k. Each value is copied only when nL.Xp is false for it. Note that ccname is
           /// copied to "cc", while the other keys keep their names without the prefix.
           /// </summary>
           public void vr(IUs result)
          {
               bool test = !w.Equals("popGetPart");
               if (!test)
              {
                   test = nL.Xp(result.cb("pop:content"));
                   if (!test)
                  {
                       result.qr("content", result.cb("pop:content"));
                  }

                   test = nL.Xp(result.cb("part:contenttype"));
                   if (!test)
                  {
                       result.qr("contenttype", result.cb("part:contenttype"));
                  }

                   test = nL.Xp(result.cb("part:size"));
                   if (!test)
                  {
                       result.qr("size", result.cb("part:size"));
                  }

                   test = nL.Xp(result.cb("part:filename"));
                   if (!test)
                  {
                       result.qr("filename", result.cb("part:filename"));
                  }

                   test = nL.Xp(result.cb("pop:to"));
                   if (!test)
                  {
                       result.qr("to", result.cb("pop:to"));
                  }

                   test = nL.Xp(result.cb("pop:from"));
                   if (!test)
                  {
                       result.qr("from", result.cb("pop:from"));
                  }

                   test = nL.Xp(result.cb("pop:ccname"));
                   if (!test)
                  {
                       result.qr("cc", result.cb("pop:ccname"));
                  }

                   test = nL.Xp(result.cb("pop:subject"));
                   if (!test)
                  {
                       result.qr("subject", result.cb("pop:subject"));
                  }

                   test = nL.Xp(result.cb("pop:flags"));
                   if (!test)
                  {
                       result.qr("flags", result.cb("pop:flags"));
                  }

                   test = nL.Xp(result.cb("pop:date"));
                   if (!test)
                  {
                       result.qr("date", result.cb("pop:date"));
                  }

                   // The cm calls with the wildcard patterns come only after every prefixed value
                   // has been read and copied to its plain key.
                   result.cm("pop:*");
                   result.cm("part:*");
                   result.cm("");
              }

               else
              {
                   // The imapGetPart branch maps the same keys as the POP branch, reading them
                   // from imap: instead of pop:.
                   test = !w.Equals("imapGetPart");
                   if (!test)
                  {
                       test = nL.Xp(result.cb("imap:content"));
                       if (!test)
                      {
                           result.qr("content", result.cb("imap:content"));
                      }

                       test = nL.Xp(result.cb("part:contenttype"));
                       if (!test)
                      {
                           result.qr("contenttype", result.cb("part:contenttype"));
                      }

                       test = nL.Xp(result.cb("part:size"));
                       if (!test)
                      {
                           result.qr("size", result.cb("part:size"));
                      }

                       test = nL.Xp(result.cb("part:filename"));
                       if (!test)
                      {
                           result.qr("filename", result.cb("part:filename"));
                      }

                       test = nL.Xp(result.cb("imap:to"));
                       if (!test)
                      {
                           result.qr("to", result.cb("imap:to"));
                      }

                       test = nL.Xp(result.cb("imap:from"));
                       if (!test)
                      {
                           result.qr("from", result.cb("imap:from"));
                      }

                       test = nL.Xp(result.cb("imap:ccname"));
                       if (!test)
                      {
                           result.qr("cc", result.cb("imap:ccname"));
                      }

                       test = nL.Xp(result.cb("imap:subject"));
                       if (!test)
                      {
                           result.qr("subject", result.cb("imap:subject"));
                      }

                       test = nL.Xp(result.cb("imap:flags"));
                       if (!test)
                      {
                           result.qr("flags", result.cb("imap:flags"));
                      }

                       test = nL.Xp(result.cb("imap:date"));
                       if (!test)
                      {
                           result.qr("date", result.cb("imap:date"));
                      }

                       result.cm("part:*");
                       result.cm("imap:*");
                       result.cm("");
                  }
              }

               // I.tr runs for every row, including operations that get no remapping.
               this.I.tr();
          }

           /// <summary>
           /// Always returns the empty string; no state is read.
           /// </summary>
           public string b()
          {
               string result = "";
               return result;
          }
      }
}
