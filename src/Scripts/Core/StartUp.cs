/*
 * Holds public static default values for a field id, its x and y, and a matching code. A private
 * helper asks the faye proxy to create its client.
 */
using UnityEngine;
using LitJson;
using Jalriren.Proxy;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Core
{
public class StartUp
{
    protected static App app;
    public static int field_id = 83;
    public static int field_x = 7;
    public static int field_y = 8;
    public static int matching_code = 2007;

    //***************************
    // public
    //***************************
    static StartUp()
    {
        if (app != null)
        {
            app = App.Instance;
        }
    }

    //***************************
    // private
    //***************************
    private static void setUpFaye()
    {
        App.proxy.fayeProxy.CreateClient();
    }
}
}
