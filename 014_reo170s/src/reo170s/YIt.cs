/*
 * Maps statements against a mailbox table onto connector operations. ff calls O with the input
 * first. For the IMAP case it lets M choose the operation name w, a new B and the parameters on c
 * from the action X. For any other value only a Get is accepted, and it answers with a fixed Inbox
 * row through I.vG and I.tr. After E runs, a non-null B is passed with c and this instance to
 * I.fJ. vr reshapes each result row it receives, using g to copy server keys onto the column names
 * in bov before calling I.tr.
 */
using System;
namespace reo170s
{
       using System.Data.CData.Email;
       using EvdeFen.Sql;
    internal class YIt : YtG, IX, qM
       {
           /// <summary>
           /// Always returns the empty string; no state is read.
           /// </summary>
           public string b()
          {
               string result = "";
               return result;
          }

           public void ff(Iee input)
          {
               O(input);
               // Only a value of this.a that Irc.k matches against "IMAP" goes through M; every
               // other value takes the POP path below.
               bool test = !Irc.k(this.a, "IMAP");
               if (!test)
              {
                   M();
              }

               else
              {
                   // The POP path accepts only Get, answering with one row whose Id and Mailbox
                   // are Inbox and whose counts are "0"; any other action throws before E or fJ
                   // can run.
                   test = !X.Equals("Get");
                   if (!test)
                  {
                       this.I.vG("Id", "Inbox");
                       this.I.vG("Mailbox", "Inbox");
                       this.I.vG("MessageCount", "0");
                       this.I.vG("RecentMessagesCount", "0");
                       this.I.tr();
                  }

                   else
                  {
                       throw YIb.R("Mailboxes", "POP does not support mailboxes. Only INBOX is available.", new object[0]);
                  }
              }

               // ff itself never assigns B; on the IMAP path M sets it, so on the POP Get path fJ
               // runs only if B already held a value.
               E();
               test = B == null;
               if (!test)
              {
                   this.I.fJ(B, c, (qM)this);
              }
          }

           /// <summary>
           /// Dispatches on X (Get, Post, Merge, Delete) and throws for anything else; each branch
           /// sets w to the operation name that vr compares against later, and creates a new B.
           /// </summary>
           protected internal void M()
          {
               bool test = !X.Equals("Get");
               if (!test)
              {
                   // A Get with an Id on which nL.Xp is false asks for that single mailbox,
                   // passing the Id as "mailbox"; otherwise the mailboxes are listed.
                   test = nL.Xp(this.I.to("Id"));
                   if (!test)
                  {
                       w = "imapGetMailboxInfo";
                       B = new YYj();
                       c.qr("mailbox", this.I.to("Id"));
                  }

                   else
                  {
                       w = "imapListMailboxes";
                       B = new YYe();
                       test = !nL.Xp(this.I.to("Mailbox"));
                       if (!test)
                      {
                           c.qr("searchcriteria", this.I.to("Mailbox"));
                      }

                       else
                      {
                           c.qr("searchcriteria", "*");
                      }

                       // Every list request carries outputMailboxOnly set to "true".
                       c.qr("outputMailboxOnly", "true");
                  }
              }

               else
              {
                   test = !X.Equals("Post");
                   if (!test)
                  {
                       w = "imapCreateMailbox";
                       B = new YIa();
                  }

                   else
                  {
                       test = !X.Equals("Merge");
                       if (!test)
                      {
                           // A rename throws when nL.Xp holds for the Mailbox value of I; the new
                           // name and the current Id sent to the server are then read from c, not
                           // from I.
                           test = !nL.Xp(this.I.to("Mailbox"));
                           if (!test)
                          {
                               throw YYv.I("Mailboxes", "You must specify a new mailbox name.", new object[0]);
                          }

                           w = "imapRenameMailbox";
                           B = new YYr();
                           c.qr("newname", c.cb("Mailbox"));
                           c.qr("mailbox", c.cb("Id"));
                      }

                       else
                      {
                           test = !X.Equals("Delete");
                           if (!test)
                          {
                               w = "imapDeleteMailbox";
                               B = new YYt();
                               test = !nL.Xp(this.I.to("Mailbox"));
                               if (!test)
                              {
                                   c.qr("mailbox", c.cb("Id"));
                              }
                          }

                           else
                          {
                               throw YYv.I("Mailboxes", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
                          }
                      }
                  }
              }
          }

           public void vr(IUs result)
          {
               bool test = !w.Equals("imapCreateMailbox") || nL.Xp(result.cb("success")) || !nL.s(result.cb("success"), false);
               if (!test)
              {
                   result.qr("Mailbox", this.I.to("Mailbox"));
              }

               // Server keys are copied to column names before the part handling and before I.tr,
               // so both see the copied values.
               g(result, n, bov);
               test = !w.Equals("popGetPart");
               if (!test)
              {
                   test = nL.Xp(result.cb("part:id"));
                   if (!test)
                  {
                       result.cm("part:id");
                  }

                   test = nL.Xp(result.cb("part:contenttype"));
                   if (!test)
                  {
                       result.cm("part:contenttype");
                  }

                   test = nL.Xp(result.cb("part:size"));
                   if (!test)
                  {
                       result.qr("size", result.cb("part:size"));
                       result.cm("part:size");
                  }

                   test = nL.Xp(result.cb("part:filename"));
                   if (!test)
                  {
                       result.qr("filename", result.cb("part:filename"));
                       result.cm("part:filename");
                  }

                   test = nL.Xp(result.cb("body"));
                   if (!test)
                  {
                       result.cm("pop:body");
                  }
              }

               // I.tr is called for every row, whichever operation w names.
               this.I.tr();
          }

           /// <summary>
           /// Pairs source[i] with target[i] for each source index, so target must be at least as
           /// long as source or an IndexOutOfRangeException is thrown. A value is copied only when
           /// nL.Xp is false for it and the two names differ ignoring case. For example, a row with
           /// "messages" = "12" gains "MessagesCount" = "12"; the source key itself is left in
           /// place.
           /// </summary>
           protected internal static void g(IUs result, string[] source, string[] target)
          {
               int index = 0;
               while (index < source.Length)
              {
                   bool test = nL.Xp(result.cb(source[index])) || source[index].ToLower().Equals(target[index].ToLower());
                   if (!test)
                  {
                       result.qr(target[index], result.cb(source[index]));
                  }

                   index++;
              }
          }

           /// <summary>
           /// bov and n are parallel arrays read by vr through g: the server key n[i] is copied to
           /// the column bov[i], so "mailbox" becomes Id, "messages" MessagesCount and "recent"
           /// RecentMessagesCount; reordering one array without the other breaks the mapping.
           /// </summary>
           protected internal string[] bov = new string[]{"Id", "MessagesCount", "RecentMessagesCount"};
           protected internal string[] n = new string[]{"mailbox", "messages", "recent"};
    }
}
