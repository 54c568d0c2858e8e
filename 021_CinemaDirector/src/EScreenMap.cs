/*
 * Loads a shared mapper asset on first access, then looks up screen data and layer by EScreen key.
 */
using BelmeZa;
public class EScreenMap : EnumMapper<EScreen, RDataAndLayer> {
  private static EScreenMap m_Mapper = null; 
  public static EScreenMap Value {
    get {
      if( null == m_Mapper ) {
        m_Mapper = new RData("0aef33e7ccdb61744b0981e302f2b399").target as EScreenMap;
      }
      return m_Mapper;
    }
  }
  public static RDataAndLayer GetValue(EScreen aKey) { return Value[aKey]; }
}
