/*
 * Holds four string fields; g returns C when RO.sQ(C, L) holds and L otherwise.
 */
namespace brabetix {
  internal class HJD {

    public string g()
    {
      string location;
      if( RO.sQ( C, L ) )
        location = C;
      else
        location = L;
        
      return location;
    }
    
    public string C = "";
    public string L = "";
    public string P = "";
    public string w = "";
    
  }
}
