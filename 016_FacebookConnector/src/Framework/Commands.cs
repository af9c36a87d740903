using System;

namespace FacebookConnector {
  /// <summary>Lists an edge of an object (Target/RelationType), or reads one object by ID.</summary>
  internal class AccountsQueryCommand : GraphQueryOperationBase, IOperation {
    public void Execute(ParamSource input) {
      Request = input;
      // The URL is composed only under this test; otherwise the input's URL reaches ExecuteRequest
      // as it stands.
      if (StringUtil.wb(input.eo("URL"))) {
        string url = string.Format("https://graph.facebook.com/v{0}/", input.eo("Version"));
        string target = input.eo("Target");
        string relation = input.eo("RelationType");
        // There are three path shapes: the ID alone, the target alone, or target/relation. Only
        // the first two set the /json aggregate path.
        if (StringUtil.wb(target) && !StringUtil.wb(input.eo("ID"))) {
          url += StringUtil.wc(input.eo("ID")) + "/?";
          SetAggregatePath("/json");
        } else if (StringUtil.wb(relation)) {
          url += StringUtil.wc(StringUtil.ia(target, "me")) + "/?";
          SetAggregatePath("/json");
        } else {
          url += StringUtil.wc(StringUtil.ia(target, "me")) + "/" + relation + "/?";
        }
        if (!StringUtil.wb(input.eo("Fields"))) {
          url += "fields=" + StringUtil.wc(input.eo("Fields")) + "&";
        }
        // A Limit of "0" adds no limit parameter.
        if (!StringUtil.wb(input.eo("Limit")) && input.eo("Limit") != "0") {
          url += "limit=" + StringUtil.wc(input.eo("Limit")) + "&";
        }
        if (!StringUtil.wb(input.eo("Summary"))) {
          url += "summary=" + StringUtil.wc(input.eo("Summary")) + "&";
        }
        // Appended as given, so it must already be query-string text such as "a=1&b=2".
        url += input.eo("ExtraUrlParameters") ?? "";
        // TrimEnd drops the '&' after the last parameter; with no parameters the URL ends in "?".
        input.ec().rB("URL", url.TrimEnd('&'));
      }
      ExecuteRequest(input, "");
    }

    public override string GetDescription() {
      return "<rsb:info desc='Lists the objects of a relation of a target.'>" + FacebookOperationBase.AuthSchema + "</rsb:info>";
    }
  }

  /// <summary>Reads objects by ID (or searches with SearchTerms).</summary>
  internal class IdSelector : GraphQueryOperationBase, IOperation {
    public void Execute(ParamSource input) {
      SetObjectType(input.eo("Type") ?? "");
      if (!StringUtil.wb(input.eo("SearchTerms"))) {
        // The two paths differ in the method string passed to ExecuteRequest; only the GET path
        // sets the /json aggregate path.
        ExecuteRequest(input, "SEARCH");
      } else {
        SetAggregatePath("/json");
        ExecuteRequest(input, "GET");
      }
    }

    public override string GetDescription() {
      return "<rsb:info desc='Gets objects by their Id.'>" + FacebookOperationBase.AuthSchema + "</rsb:info>";
    }
  }

  /// <summary>Reads the ad insights of a target with its breakdowns, time range and filters.</summary>
  internal class BreakdownSelector : GraphQueryOperationBase, IOperation {
    public void Execute(ParamSource input) {
      Request = input;
      if (StringUtil.wb(input.eo("URL"))) {
        string url = string.Format("https://graph.facebook.com/v{0}/", input.eo("Version")) + StringUtil.wc(input.eo("Target")) + "/insights?";
        // Input names map to Graph query names in this order; for example, TimeInterval becomes
        // time_range and Filter becomes filtering.
        foreach (string[] pair in new string[][] { new[] { "Fields", "fields" }, new[] { "Breakdowns", "breakdowns" }, new[] { "ActionBreakdowns", "action_breakdowns" }, new[] { "TimeInterval", "time_range" }, new[] { "DatePreset", "date_preset" }, new[] { "Filter", "filtering" }, new[] { "TimeIncrement", "time_increment" }, new[] { "Level", "level" }, new[] { "ActionAttributionWindows", "action_attribution_windows" }, new[] { "Limit", "limit" } }) {
          if (!StringUtil.wb(input.eo(pair[0]))) {
            url += pair[1] + "=" + StringUtil.wc(input.eo(pair[0])) + "&";
          }
        }
        url += input.eo("ExtraUrlParameters") ?? "";
        input.ec().rB("URL", url.TrimEnd('&'));
      }
      ExecuteRequest(input, "");
    }

    public override string GetDescription() {
      return "<rsb:info desc='Gets the ad insights of a target.'>" + FacebookOperationBase.AuthSchema + "</rsb:info>";
    }
  }

  /// <summary>Creates an object on a relation of a target (POST Target/RelationType) from FieldName#/Fieldvalue#.</summary>
  internal class OperationCommand : GraphPostOperationBase, IOperation {
    public void Execute(ParamSource d) {
      Request = d;
      // Names and values are paired by index, so the call is refused when eu gives FieldName below
      // 1 or a number different from Fieldvalue's.
      if (d.eu("FieldName") < 1 || d.eu("FieldName") != d.eu("Fieldvalue")) {
        throw LocalizedMessages.CreateException("InsertOperationException", "An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.");
      }
      string url = string.Format("https://graph.facebook.com/v{0}/", d.eo("Version")) + StringUtil.ia(d.eo("Target"), "me") + "/" + d.eo("RelationType") + "?";
      string body = "";
      TokenBuffer dates = new TokenBuffer();
      for (int i = 0; i < d.eu("FieldName"); i++) {
        string value = d.Ti("Fieldvalue", i);
        string type = d.Ti("FieldType", i) ?? "";
        // Only the exact lowercase types "date" and "datetime" are converted; "Date" passes
        // through unchanged.
        if (type.Equals("date") || type.Equals("datetime")) {
          value = "" + dates.h(value, false, true).yf();
        }
        // Field names are lower-cased, and pairs are joined by "&" with none before the first.
        body += (i > 0 ? "&" : "") + StringUtil.wc(d.Ti("FieldName", i).ToLower()) + "=" + StringUtil.wc(value);
      }
      SetEndpoint(body);
      SendRequest(d, url);
    }

    public override string GetDescription() {
      return "<rsb:info desc='Creates an object on a relation of a target.'>" + FacebookOperationBase.AuthSchema + "</rsb:info>";
    }
  }
}
