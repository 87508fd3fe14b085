/*
 * Pairs an inherit_code string with a list of job codes.
 */
using System.Collections.Generic;

namespace Jalriren.VO {
  public class UtsushiyoInheritorVO {

    public string inherit_code;
    public List<int> job_codes;
    
    public UtsushiyoInheritorVO() {
    }
    
  }
}
