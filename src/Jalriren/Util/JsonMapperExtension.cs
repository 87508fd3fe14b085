/*
 * Converts any IList into a LitJson array by fixing the type to Array before adding the elements
 * in order. This way an empty list still yields an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Jalriren.Util
{
    public static class JsonMapperExtension
    {
        public static JsonData ToJsonData(this IList self)
        {
            var json_data = new JsonData();
            json_data.SetJsonType(JsonType.Array);
            foreach (object o in (IEnumerable)self)
            {
                json_data.Add(o);
            }
            return json_data;
        }
    }
}
