/*
 * Two validators flag network settings that cannot coexist or are not usable as unit addresses.
 * Each gathers VX-3000 units and network units from the XML document, plus the PM and CT
 * collections of the loaded data. createCheckList fills a list of (Kind, unit ID, source object)
 * tuples sorted by kind, then ID, then CT ID, and returns it through tar. constructContent later
 * reads that same list back through Targets and turns each tuple into a display row that jumps to
 * the unit by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
  /// <summary>
  /// IPアドレスが重複。
  /// </summary>
  internal class Invalid_Network_DuplicateIPAddress : InvalidSetting
  {
    public Invalid_Network_DuplicateIPAddress(XDocMan vxd) : base(vxd, null, null) { }

    /// <summary>
    /// The as-cast yields null when Targets holds anything else, and constructContent then
    /// publishes an empty row list.
    /// </summary>
    protected List<Tuple<Kind, uint, object> > CastedTarget { get { return this.Targets as List< Tuple< Kind, uint, object >> ; } }

    public override InvalidType     Type      { get { return InvalidType.VXD; } }
    public override WindowCommandParam PanelType { get { return WindowCommandParam.systemSetting; } }
    public override string          Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_DuplicateIPAddress; } }

    protected   override void constructHeader()
    {
      // Each row has two columns, the panel name and the unit name, matching the Content array
      // built in constructContent.
      this.header_   = new string[] { ResourceServiceLib.Properties.Resources.UiMismatch_Display, ResourceServiceLib.Properties.Resources.UiInvalid_UnitID };
    }

    protected   override void constructContent()
    {
      List<Detail> con = new List<Detail>();

      List< Tuple< Kind, uint, object> > tars = CastedTarget;
      if (tars != null)
      {
        foreach (var i in tars)
        {
          string name;

          // Item2 holds the unit ID; VX, PM and CT names are looked up through it, while CT also
          // needs its own ID from the stored object.
          switch (i.Item1)
          {
            case Kind.VX: name = this.Vxd.GetVxUnitName(i.Item2, null, true); break;
            case Kind.PM: name = this.Vxd.Vxd.Vx[(ushort)i.Item2]?.Pm.DisplayName; break;
            case Kind.CT:
              var ct = i.Item3 as DataClass.vxd.df0086_VX3000CT;
              if (ct != null)
              {
                name = this.Vxd.Vxd.Vx[(ushort)i.Item2]?.Ct[ct.ID].DisplayName;
              }
              else
              {
                name = string.Empty;
              }
              break;
            case Kind.NwUnit: name = AppConst.FormattedTitle( ResourceServiceLib.Properties.Resources.UiAddExtUnit_NX_300, i.Item2); break;
            // Unknown kinds produce no row rather than a row with an unset name.
            default: continue;
          }
          // CorrectInfo carries only the unit ID, so the jump targets the unit even for a PM or CT
          // entry.
          con.Add( new Detail() { Content = new object[] { this.PanelName, name }, CorrectWay = ResourceServiceLib.Properties.Resources.UiMismatch_Jump, CorrectInfo = new object[] { i.Item2 } } );
        }
      }

      this.content_  = con;
    }

    protected   override bool createCheckList(bool any, out object tar)
    {
      tar = null;

      try
      {
        // The outer key is the address, and each inner dictionary gathers every unit claiming that
        // address; an inner count above one means a duplicate.
        var ips = new Dictionary< ulong, Dictionary< object, Tuple< Kind, uint, object> >>();

        // Network units count only when a Model attribute is present and differs from
        // AppConst.NoItem.
        foreach (var i in this.Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").
                                        Concat( this.Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@Model and @Model!='" + AppConst.NoItem + "']" ) )      )
        {
          Kind kind;
          switch (i.Name.ToString())
          {
            case "VX-3000Unit": kind = Kind.VX;    break;
            case "NetworkUnit": kind = Kind.NwUnit; break;
            default: continue;
          }

          uint ip     = DataClass.Utility.IpToUint( i.Attribute( "ControlIp" )?.Value, 0 );
          uint subnet = DataClass.Utility.IpToUint( i.Attribute( "Subnet"    )?.Value, 0 );
          
          ulong key   = (ulong)(ip & subnet) << 32
                      | (ulong)(ip & ~subnet);

          // int.MaxValue is passed as the fallback for a missing ID attribute before the cast to
          // uint.
          var val     = new Tuple< Kind, uint, object>( kind, (uint)XDocMan.AttrToInt( i, "ID", int.MaxValue), i );

          Dictionary< object, Tuple< Kind, uint, object>> list;
          if (ips.TryGetValue( key, out list))
          {
            // Keying by the source object means the same element or object is stored once, however
            // it is reached.
            list[val.Item3] = val;
            // With any set, the first group reaching two members ends all three scans, so only the
            // groups seen so far are reported.
            if (any && list.Count > 1)
              goto _break;
          }
          else
          {
            ips[key] = new Dictionary<object, Tuple<Kind, uint, object>>{ { val.Item3, val } };
          }
        }

        foreach (var i in this.Vxd.Vxd.Pm)
        {
          ulong key   = (ulong)(i.ControlIp & i.Subnet) << 32
                      | (ulong)(i.ControlIp & ~i.Subnet);

          var val     = new Tuple< Kind, uint, object>( Kind.PM, i.VxID, i );

          Dictionary< object, Tuple< Kind, uint, object>> list;
          if (ips.TryGetValue(key, out list))
          {
            list[val.Item3] = val;
            if (any && list.Count > 1)
              goto _break;
          }
          else
          {
            ips[key] = new Dictionary<object, Tuple<Kind, uint, object>> { { val.Item3, val } };
          }
        }

        foreach (var i in this.Vxd.Vxd.Ct)
        {
          ulong key   = (ulong)(i.ControlIp & i.Subnet) << 32
                      | (ulong)(i.ControlIp & ~i.Subnet);

          var val     = new Tuple< Kind, uint, object>( Kind.CT, i.VxID, i );

          Dictionary< object, Tuple< Kind, uint, object>> list;
          if (ips.TryGetValue(key, out list))
          {
            list[val.Item3] = val;
            if (any && list.Count > 1)
              goto _break;
          }
          else
          {
            ips[key] = new Dictionary<object, Tuple<Kind, uint, object>> { { val.Item3, val } };
          }
        }

        // Both the early exit and the normal end arrive here, and the result is built from
        // whatever groups exist at this point.
        _break:

        if (ips.Any( x => x.Value.Count > 1 ))
        {
          // Members of all duplicate groups are flattened into one list. Kind order follows the
          // enum (VX, PM, CT, NwUnit), and non-CT entries sort with CT ID 0.
          tar = ips.Values.Where   (    x => x.Count > 1 ).
                           SelectMany( x => x.Values      ).
                           OrderBy   (    x => x.Item1    ).
                           ThenBy    (    x => x.Item2    ).
                           ThenBy    (    x => (x.Item3 as DataClass.vxd.df0086_VX3000CT)?.ID ?? 0 ).ToList();

          return true;
        }
      }
      catch
      { }

      // Any exception inside the scan is swallowed, and the check reports no problem.
      return false;
    }

    /// <summary>
    /// The member order here sets the sort order of reported rows.
    /// </summary>
    protected enum Kind
    {
      VX
    , PM
    , CT
    , NwUnit
    }
  }



  /// <summary>
  /// 予約済みIPアドレス
  /// </summary>
  internal class Invalid_Network_ReservedIPAddressesError : InvalidSetting
  {
    public Invalid_Network_ReservedIPAddressesError(XDocMan vxd) : base(vxd, null, null) { }

    protected List<Tuple<Kind, uint, object> > CastedTarget { get { return this.Targets as List< Tuple< Kind, uint, object >> ; } }

    public override InvalidType     Type      { get { return InvalidType.VXD; } }
    public override WindowCommandParam PanelType { get { return WindowCommandParam.systemSetting; } }
    public override string          Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_ReservedIPAddressesError; } }

    protected   override void constructHeader()
    {
      this.header_   = new string[] { ResourceServiceLib.Properties.Resources.UiMismatch_Display, ResourceServiceLib.Properties.Resources.UiInvalid_UnitID };
    }

    protected   override void constructContent()
    {
      List<Detail> con = new List<Detail>();

      List< Tuple< Kind, uint, object> > tars = CastedTarget;
      if (tars != null)
      {
        foreach (var i in tars)
        {
          string name;

          switch (i.Item1)
          {
            case Kind.VX: name = this.Vxd.GetVxUnitName(i.Item2, null, true); break;
            // Unlike the duplicate check, a missing Pm on the unit gives a null name here instead
            // of an exception.
            case Kind.PM: name =  this.Vxd.Vxd.Vx[(ushort)i.Item2]?.Pm?.DisplayName; break;
            case Kind.CT:
              var ct = i.Item3 as DataClass.vxd.df0086_VX3000CT;
              if (ct != null)
              {
                name = this.Vxd.Vxd.Vx[(ushort)i.Item2]?.Ct[ct.ID].DisplayName;
              }
              else
              {
                name = string.Empty;
              }
              break;
            case Kind.NwUnit: name = AppConst.FormattedTitle( ResourceServiceLib.Properties.Resources.UiAddExtUnit_NX_300, i.Item2); break;
            default: continue;
          }
          con.Add( new Detail() { Content = new object[] { this.PanelName, name }, CorrectWay = ResourceServiceLib.Properties.Resources.UiMismatch_Jump, CorrectInfo = new object[] { i.Item2 } } ) ;
        }
      }

      this.content_  = con;
    }

    protected   override bool createCheckList(bool any, out object tar)
    {
      tar = null;

      try
      {
        Func< long, long, bool> errCheck = (ip, subnet)
          =>    (ip & ~subnet & 0xFFFFFFFFL) == (~subnet & 0xFFFFFFFFL) // ブロードキャスト
             || (ip & 0xF0000000) == 0xE0000000 // マルチキャスト
             || (ip & 0xF8000000) == 0xF0000000 // マルチキャスト
             || (ip & ~subnet) == 0 // ネットワークアドレス
             || ip == 0x7F000001; // ループバックアドレス

        var ret = new List< Tuple< Kind, uint, object>>();

        foreach (var i in this.Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").
                                        Concat( this.Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@Model and @Model!='" + AppConst.NoItem + "']" ) )      )
        {
          var addr    = i.Attribute( "ControlIp" )?.Value.Split('.').Select( s =>  XDocMan.StringToInt(s, 0) );

          // A missing attribute gives null, so only values with exactly four dot-separated parts
          // are examined.
          if (addr?.Count() == 4)
          {
            var mask    = i.Attribute( "Subnet"    )?.Value.Split('.').Select( s =>  XDocMan.StringToInt(s, 0) );
            
            if (mask?.Count() == 4)
            {
              var ip      = addr  .Aggregate( (x,y) => (x<<8) | y );
              var subnet  = mask  .Aggregate( (x,y) => (x<<8) | y );
        
              if (errCheck( ip, subnet ))
              {
                // Elements not named NetworkUnit are all treated as VX units.
                ret.Add( new Tuple<Kind, uint, object>( i.Name == "NetworkUnit" ? Kind.NwUnit : Kind.VX, (uint)XDocMan.AttrToInt( i, "ID", int.MaxValue), i ) );
                // ret is never empty after Add, so with any set the scan stops at the first hit.
                if (any && ret.Any())
                  break;
              }
            }
          }
        }

        // With any set, the PM scan and the CT scan after it run only when no earlier hit was
        // found.
        if (!any || !ret.Any())
        {
          foreach (var i in this.Vxd.Vxd.Pm.Where( x => errCheck( x.ControlIp, x.Subnet ) ))
          {
            ret.Add( new Tuple<Kind, uint, object>( Kind.PM, i.VxID, i ) );
            if (any && ret.Any())
              break;
          }
        }

        if (!any || !ret.Any())
        {
          foreach (var i in this.Vxd.Vxd.Ct.Where( x => errCheck( x.ControlIp, x.Subnet ) ))
          {
            ret.Add( new Tuple<Kind, uint, object>( Kind.CT, i.VxID, i ) );
            if (any && ret.Any())
              break;
          }
        }

        if (ret.Any())
        {
          // The sort matches the duplicate check, so rows from both validators appear in the same
          // order.
          tar = ret.OrderBy   (    x => x.Item1    ).
                    ThenBy    (    x => x.Item2    ).
                    ThenBy    (    x => (x.Item3 as DataClass.vxd.df0086_VX3000CT)?.ID ?? 0 ).ToList();

          return true;
        }
      }
      catch
      { }

      return false;
    }

    /// <summary>
    /// The reported sort order also follows this member order.
    /// </summary>
    protected enum Kind
    {
      VX
    , PM
    , CT
    , NwUnit
    }
  }
}
