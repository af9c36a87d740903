/*
 * Builds the HTML, CSS and JavaScript for a text field with a pop-up calendar, and separately
 * returns an XML descriptor of the parameters that field accepts. oD supplies the descriptor text.
 * DD reads positional values from its second array, checks the id and start date, and places four
 * CzU.s results ahead of a large markup block collected in a CDB builder. Every generated CSS
 * selector, JavaScript variable and element id is prefixed with the id value, so the emitted
 * fragments only fit together because that one value is used throughout.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using EvdeFen.DynamicsCRM;
using System.Xml.Serialization;
using System.IO.Compression;
namespace brabetix
{
  using System;
  
  /// <summary>
  /// The two public methods do not depend on each other: oD reads no state, and DD keeps everything
  /// in locals, so one instance can serve repeated calls.
  /// </summary>
  internal class CzI : xs
  {
    public string oD()
    {
      string result = "";
      // The descriptor lists the inputs in the same positional order DD reads from c, and its
      // imgpath default '.' matches DD's initial imgPath, so the two methods must be changed
      // together when parameters are added or reordered.
      result = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'>";
      result += "<ns prefix=HTML " +
        "            name=http://www.melmetro.com/formatters/html />" +
        "<input name='id' desc='Unique Id for the date picker element.' required='true' default=''/>" +
        "<input name='label' desc='The optional label of the date picker element.' default=''/>" +
        "<input name='startdate' desc='The optional initial date value.' default=''/>" +
        "<input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/>" +
        "<input name='imgpath' desc='The optional image path of the date picker.' default='.'/>" +
        "<output desc='YUI date picker UI element.'/>" +
        "</rsb:info>";
      return result;
    }
    
    /// <summary>
    /// Only c is read, by position: c[0] id, c[1] label, c[2] start date, c[3] callback, c[4] image
    /// path; entries past index 4 are ignored.
    /// </summary>
    public string DD(string[] b, string[] c)
    {
      string id = "";
      string label = "";
      string startDate = "";
      string callback = "";
      // With no fifth value this default stays, so the image source becomes './calendar.png'.
      string imgPath = ".";
      string imgSrc = null;
      // At least one element is the only length requirement; an empty array raises JI before any
      // output is built, and a null array fails on c.Length.
      if (!(c.Length >= 1))
      {
        throw new JI(RO.Of(this), "YuiDatePicker Formatter requires an Id parameter.");
      }
      if (c.Length > 0)
      {
        id = c[0];
      }
      // The label, start date and callback are each taken only when the array is long enough and
      // RO.wX returns false for that entry; otherwise the defaults above remain.
      if (!(c.Length <= 1 || RO.wX(c[1])))
      {
        label = c[1];
      }
      if (!(c.Length <= 2 || RO.wX(c[2])))
      {
        startDate = c[2];
        try
        {
          // The raw text is parsed by RO.fB and re-rendered by RO.Df with the pattern
          // MM'/'dd'/'yyyy; the re-rendered text is what pre-fills the input and marks the state
          // as 'set'.
          System.DateTime date = RO.fB(startDate);
          startDate = RO.Df(date, "MM'/'dd'/'yyyy");
        }
        catch (System.Exception)
        {
          // Any exception from either step becomes a JI. startDate is only overwritten after RO.Df
          // returns, so the message shows the text the caller passed.
          throw new JI(RO.Of(this), "YuiDatePicker date parameter is incorrect " + startDate);
        }
      }
      if (!(c.Length <= 3 || RO.wX(c[3])))
      {
        callback = c[3];
      }
      // Unlike the other optional values, c[4] gets no RO.wX check, so an empty fifth entry is
      // kept and yields an image source of '/calendar.png'.
      if (c.Length > 4)
      {
        imgPath = c[4];
      }
      imgSrc = imgPath + "/calendar.png";
      // The four CzU.s results are concatenated ahead of the builder output, so these stylesheet
      // and script includes come before the inline script that calls YAHOO and $.
      string result = CzU.s("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
      result += CzU.s("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
      result += CzU.s("jquery", "jquery");
      result += CzU.s("clearBody", "clearBody");
      // The markup goes into the builder in five steps that must stay in order: style and script
      // opening, the state variable, the DOM-ready code up to the middle of the calendar select
      // handler, the optional callback call, then the rest of the script and the HTML.
      CDB builder = new CDB();
      builder.mI("<style type='text/css'>\r\n" +
        "/* Clear calendar's float, using dialog inbuilt form element */\r\n" +
        "#" + id + "container .bd form {\r\n" +
        "  clear:left;\r\n" +
        "}\r\n" +
        "/* Have calendar squeeze upto bd bounding box */\r\n" +
        "#" + id + "container .bd {\r\n" +
        "    padding:0;\r\n" +
        "}" +
        "#" + id + "container .hd {\r\n" +
        "    text-align:left;\r\n" +
        "}\r\n" +
        "/* Center buttons in the footer */\r\n" +
        "#" + id + "container .ft .button-group {\r\n" +
        "    text-align:center;\r\n" +
        "}\r\n" +
        "/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n" +
        "#" + id + "container_c.yui-overlay-hidden table {\r\n" +
        "    *display:none;\r\n" +
        "}\r\n" +
        "/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n" +
        "#" + id + "cal {\r\n" +
        "    border:none;\r\n" +
        "    padding:1em;\r\n" +
        "}\r\n" +
        "/* Datefield look/feel */\r\n" +
        ".datefield {\r\n" +
        "    position:relative;\r\n" +
        "    left:10px;\r\n" +
        "    white-space:nowrap;\r\n" +
        "    padding:5px;\r\n" +
        "}\r\n" +
        ".datefield input,\r\n" +
        ".datefield button,\r\n" +
        ".datefield label  {\r\n" +
        "    vertical-align:middle;\r\n" +
        "}\r\n" +
        ".datefield label  {\r\n" +
        "    font-weight:bold;\r\n" +
        "}\r\n" +
        ".datefield button  {\r\n" +
        "    margin-left:2px;\r\n" +
        "}\r\n" +
        ".datefield button img {\r\n" +
        "    padding:0;\r\n" +
        "    margin:0;\r\n" +
        "    vertical-align:middle;\r\n" +
        "}\r\n" +
        "</style>\r\n" +
        "<script type='text/javascript'>\r\n");
      // The page-level <id>State variable starts as 'set' only when a start date passed
      // validation; the select handler below switches it to 'set' after a pick, and nothing in
      // this script sets it back to 'unset'.
      if (!string.IsNullOrEmpty(startDate))
      {
        builder.mI("var " + id + "State = 'set';\r\n");
      }
      else
      {
        builder.mI("var " + id + "State = 'unset';\r\n");
      }
      // The dialog and calendar are created on the first click of the <id>show button and reused
      // afterwards. A document-level click listener hides the dialog for any click outside both
      // the dialog and that button. When a date is chosen, the handler writes month/day/year
      // without zero padding into the <id>date input; for example, month 3 and day 7 give '3/7/'
      // followed by the year.
      builder.mI("YAHOO.util.Event.onDOMReady(function(){\r\n" +
        "    var Event = YAHOO.util.Event,\r\n" +
        "        Dom = YAHOO.util.Dom,\r\n" +
        "        " + id + "dialog,\r\n" +
        "        " + id + "calendar;\r\n" +
        "    var " + id + "showBtn = Dom.get('" + id + "show');\r\n" +
        "    Event.on(" + id + "showBtn, 'click', function() {\r\n" +
        "       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n" +
        "       if (!" + id + "dialog) {\r\n" +
        "           // Hide Calendar if we click anywhere in the document other than the calendar\r\n" +
        "           Event.on(document, 'click', function(e) {\r\n" +
        "               var " + id + "el = Event.getTarget(e);\r\n" +
        "               var " + id + "dialogEl = " + id + "dialog.element;\r\n" +
        "               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n" +
        "                   " + id + "dialog.hide();\r\n" +
        "               }\r\n" +
        "           });\r\n" +
        "           function " + id + "resetHandler() {\r\n" +
        "               // Reset the current calendar page to the select date, or\r\n" +
        "               // to today if nothing is selected.\r\n" +
        "               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n" +
        "               var " + id + "resetDate;\r\n" +
        "               if (" + id + "selDates.length > 0) {\r\n" +
        "                   " + id + "resetDate = " + id + "selDates[0];\r\n" +
        "               } else {\r\n" +
        "                   " + id + "resetDate = " + id + "calendar.today;\r\n" +
        "               }\r\n" +
        "              " + id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n" +
        "              " + id + "calendar.render();\r\n" +
        "           }\r\n" +
        "            function " + id + "closeHandler() {\r\n" +
        "                " + id + "dialog.hide();\r\n" +
        "            }\r\n" +
        "            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n" +
        "                    visible:false,\r\n" +
        "                    context:['" + id + "show', 'tl', 'bl'],\r\n" +
        "                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n" +
        "                    draggable:false,\r\n" +
        "                    close:true\r\n" +
        "                });\r\n" +
        id + "dialog.setHeader('Pick A Date');\r\n" +
        id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n" +
        id + "dialog.render(document.body);\r\n" +
        "                " + id + "dialog.showEvent.subscribe(function() {\r\n" +
        "                    if (YAHOO.env.ua.ie) {\r\n" +
        "                        // Since we're hiding the table using yui-overlay-hidden, we\r\n" +
        "                        // want to let the dialog know that the content size has changed, when\r\n" +
        "                        // shown\r\n" +
        "                        " + id + "dialog.fireEvent('changeContent');\r\n" +
        "                    }\r\n" +
        "                });\r\n" +
        "            }\r\n" +
        "            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n" +
        "            if (!" + id + "calendar) {\r\n" +
        "                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n" +
        "                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n" +
        "                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n" +
        "                });\r\n" +
        "                " + id + "calendar.render();\r\n" +
        "                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n" +
        "                    " + id + "State = 'set';\r\n" +
        "                        var aDate, nMonth, nDay, nYear;\r\n" +
        "                        if (p_aArgs) {\r\n" +
        "                            aDate = p_aArgs[0][0];\r\n" +
        "                            nMonth = aDate[1];\r\n" +
        "                            nDay = aDate[2];\r\n" +
        "                            nYear = aDate[0];\r\n" +
        "                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n" +
        "                            // Sync the Calendar instance's selected date with the date form fields\r\n" +
        "                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n" +
        "                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n" +
        "                            " + id + "State = 'set';\r\n" +
        "                        }\r\n" +
        "                    " + id + "dialog.hide();\r\n");
      // This fragment is inserted inside the still-open selectEvent handler, after the dialog is
      // hidden, so the named function is called with no arguments after every selection; the name
      // is written verbatim as JavaScript.
      if (!RO.wX(callback))
      {
        builder.mI(callback + "();\r\n");
      }
      // Begins with the '});' that closes the select handler left open above, so it must come
      // directly after the callback step.
      builder.mI("                });\r\n" +
        "                " + id + "calendar.renderEvent.subscribe(function() {\r\n" +
        "                    // Tell Dialog it's contents have changed, which allows\r\n" +
        "                    // container to redraw the underlay (for IE6/Safari2)\r\n" +
        "                    " + id + "dialog.fireEvent('changeContent');\r\n" +
        "                });\r\n" +
        "            }\r\n" +
        "            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n" +
        "            if (" + id + "seldate.length > 0) {\r\n" +
        "                // Set the pagedate to show the selected date if it exists\r\n" +
        "                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n" +
        "                " + id + "calendar.render();\r\n" +
        "            }\r\n" +
        "            " + id + "dialog.show();\r\n" +
        "        });\r\n" +
        "    });\r\n" +
        "</script>\r\n" +
        "<div class='" + id + "box'>\r\n" +
        "   <div class='datefield'>\r\n" +
        "      <label for='" + id + "date'>" + label + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + startDate + "' />\r\n" +
        "\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n" +
        "\t\t\t\t\t\t\t<img src='" + imgSrc + "' width='25' height='19' alt='Calendar' >\r\n" +
        "\t\t\t\t\t\t</button>\r\n" +
        "   </div>\r\n" +
        "</div>\r\n");
      // Trace for c = {"due"}: id 'due', empty label and start date, state 'unset', elements
      // dueshow, duedate, duecontainer and duecal, and image './calendar.png'. The input's name
      // and id are both <id>date, so a form post carries the chosen text under that name.
      result += builder.ToString();
      return result;
    }

  }
  
}
