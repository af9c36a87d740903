/*
 * Builds an insert or upsert request for the table named in the current SQL statement, then either
 * sends it itself or leaves it to the bulk or script handling. The request becomes
 * salesforceUpsertRow when an externalidcolumn input is given, or when O.d() is true, in which
 * case "id" is the key. Otherwise it stays salesforceAddRow. When neither bulk nor script handling
 * takes over, column values from L are copied into new: entries and the request is sent through
 * Joi.q. TO collects the returned rows into S, and d writes the first row's id and success back to
 * L.
 */
using EvdeFen.Sql;
using System;

namespace rfo170L
{
    internal class JoY : Joi, cm, Sk
    {
        //METHODS
        public void V(cQo g)
        {
            this.f(g);

            String locMethod = "salesforceAddRow";
            SqlStatement locStmt = bry.GetStatement();
            SqlTable locSQT = locStmt.GetTable();
            String locTablename = locSQT.GetName();
            String locExtIdCol = null;

            cSp locInput = this.G;
            locInput.TH("objectname", locTablename);

            bool locIsUpsert = false;

            // The explicit externalidcolumn input is checked first, so it wins over the "id" key
            // that is chosen when O.d() is true.
            bool locHasExtIdCol = !po.eX(g.WY("externalidcolumn"));

            if (locHasExtIdCol)
            {
                locExtIdCol = g.WY("externalidcolumn");
                locInput.TH("externalidcolumn", locExtIdCol);
                locMethod = "salesforceUpsertRow";
                locIsUpsert = true;
            }
            else if (O.d())
            {
                locExtIdCol = "id";
                locInput.TH("externalidcolumn", locExtIdCol);
                locMethod = "salesforceUpsertRow";
                locIsUpsert = true;
            }
            bool locUseAsyncApi = false;
            bool locHasScript = false;
            // usebulkapi is read as a boolean that defaults to false. When it is set, only i is
            // consulted and the script check d is never made.
            bool locUseBulkApi = po.em(this.j.GetConnectionProperty("usebulkapi"), false);

            if (locUseBulkApi)
            {
                locUseAsyncApi = this.i(this);
            }
            else
            {
                locHasScript = this.d(locMethod, this);
            }

            // The row request is built only when neither the async path nor a script claimed the
            // call. Otherwise S reaches the final step without this call filling it.
            if (!locUseAsyncApi && !locHasScript)
            {
                ColumnInfo[] locColumns = this.w(locTablename);

                foreach (ColumnInfo locColumn in locColumns)
                {
                    String locColumnName = locColumn.GetColumnName();
                    String locSafeColumnName = locColumnName.ToLower();

                    // skip read-only columns unless they are the external id column of an upsert
                    if (locSafeColumnName.Equals("externalidcolumn") || locColumn.GetIsReadonly())
                    {
                        // A read-only column is kept only for an upsert whose key matches it
                        // case-insensitively. For example, key "Email__c" keeps the read-only
                        // column "email__c".
                        if (locIsUpsert == false || !locExtIdCol.ToLower().Equals(locSafeColumnName))
                            continue;
                    }

                    // Only columns that L holds are sent. A column absent from L is left out of
                    // the request entirely rather than sent empty.
                    if (this.L.WY(locColumnName) != null)
                    {
                        String locVal = this.L.WY(locColumnName);
                        if (!po.eX(locVal))
                        {
                            locVal = J(locColumn, locVal);
                        }

                        locInput.TH("new:" + locColumnName, locVal);
                        // Only for an upsert, an empty string also adds a null: flag, so the
                        // request marks that column as null as well as giving it an empty new:
                        // value.
                        if (locIsUpsert)
                        {
                            // null the value
                            if (locVal != null && locVal.Equals(""))
                                locInput.TH("null:" + locColumnName, "true");
                        }
                    }
                }
                y();
                locInput.TH("connectionobject", this.e());
                // S is cleared right before the call because TO only appends. This leaves d with
                // nothing but this call's rows.
                this.S.Clear();
                g.KH(Joi.q(locMethod), locInput, this);
            }

            // A script hands S to o. Every other path, including the async one, goes through d,
            // which looks only at S's first entry.
            if (locHasScript)
            {
                this.o(this.S);
            }
            else
            {
                this.d(this.S);
            }
        }

        public string R()
        {
            crZ sb = new crZ();

            sb.FV("<rsb:info                     desc='Adds a new entity or set of entities to a given table.'>");
            sb.FV("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.FV("<output name='id'             desc='Id of the inserted entity.' />");
            sb.FV("<output name='*'              desc='Entities may be returned with additional values.' />");
            sb.FV("</rsb:info>");

            return sb.ToString();
        }

        public void TO(cSp currentRow)
        {
            cQt args = ((cSH)currentRow).q();
            this.S.Add(args);
        }

        private void d(crp ret)
        {
            // With no returned rows nothing is written to L. Otherwise only the first row's id and
            // sf:success are set, and L.WD is called once.
            if (ret.t() > 0)
            {
                cQt arg = (cQt)ret.x(0);
                this.L.TR("id", arg.g("id"));
                this.L.TR("successs", arg.g("sf:success"));
                this.L.WD();
            }
        }
    }
}
