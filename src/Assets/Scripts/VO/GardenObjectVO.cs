/*
 * Describes one placed garden object and decodes its shape from the item master's image name.
 * parameter_code parses the number after the first underscore, and ParameterDigit picks single
 * decimal digits from it. Digit 0 is the action, digit 1 the height, digits 2 and 3 the footprint
 * in y and x, and digit 6 the type. collision, texPixel and isUnitObject are built from those
 * digits, while index, item_code, inversed and pos_3d are the values kept for the placement.
 */
using UnityEngine;
using System;
using Jalriren.Core;

namespace Jalriren.VO
{
    public class GardenObjectVO
    {
        #region enum

        public enum ACTION
        {
            /// <summary>
            /// ACTION starts at 1 and is cast directly from digit 0, so a digit of 0 yields a value
            /// outside the named members.
            /// </summary>
            NONE = 1,
            SIT,
            SIT_OPPOSITE,
            ATTACK
        }

        public enum TYPE
        {
            CARPET = 1,
            OBJECT,
            ITEM
        }

        #endregion

        ItemMasterVO _itemMaster;

        public GardenObjectVO()
        {
            // A new instance gets the next 1-based index after the objects already in
            // App.core.gardenObjectVOs; for example, 3 existing objects give 4.
            index = App.core.gardenObjectVOs.Count + 1;
        }

        public GardenObjectVO(ItemMasterVO itemMasterVO)
        {
			// This constructor leaves index at 0 and fills the master cache in advance, so
			// itemMaster needs no lookup later.
			_itemMaster = itemMasterVO;
            item_code = itemMasterVO.code;
        }

        public string name
        {
            get
            {
                return itemMaster.name;
            }
        }

        #region Parameter

        public Vector2 collision
        {
            get
            {
                // For example, a 2 by 1 footprint gives (1.99, 0.99), and inversed turns it into
                // (0.99, 1.99).
                var c = new Vector2(collisionX, collisionY) - new Vector2(0.01f, 0.01f); //角型タイルの最小部分を起点に計算

                //反転している場合、ｘとｙが逆になる
                if (inversed)
                {
                    c = new Vector2(c.y, c.x);
                }
                return c;
            }
        }

        public Vector2 texPixel
        {
            get
            {
                // Worked case with footprint x 2, y 1 and height 1: x = 64 + 32 + 0 = 96 and y =
                // 32 + 16 + 0 + 32 = 80, which the 1.13 scale turns into about (108.5, 90.4).
                int x = 64 
                        + 32 * (collisionX - 1) + 32 * (collisionY - 1);
                int y = 32 
					    + 16 * (collisionX - 1) + 16 * (collisionY - 1) + 32 * height;

                return new Vector2(x, y) * 1.13f;
            }
        }

        /// <summary>
        /// オブジェは1x1でなければユニット配置できない
        /// </summary>
        /// <value><c>true</c> if is unit object; otherwise, <c>false</c>.</value>
        public bool isUnitObject
        {
            get
            {
                // The height must also be 1, not only the footprint 1 by 1.
                return collisionX == 1 && collisionY == 1 && height == 1;
            }
        }

        public int parameter_code
        {
            get
            {
                // The image name must have a number as its second underscore-separated part, or
                // the indexing or int.Parse throws. The name is parsed again on every read.
                return int.Parse(itemMaster.image_name.Split('_')[1]);
            }
        }

        int collisionX
        {
            get { return ParameterDigit(3); }
        } 
        int collisionY
        {
            get { return ParameterDigit(2); }
        } 
        int height
        {
            get { return ParameterDigit(1); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        /// <value>The action.</value>
        public ACTION action
        {
            get { return (ACTION)ParameterDigit(0); }
        }

        public TYPE type
        {
            get
            {
                // A digit 6 of 5 gives OBJECT and 7 gives ITEM; any other value, 0 included, falls
                // back to CARPET.
                switch (ParameterDigit(6))
                {
                    case 5:
                        return TYPE.OBJECT;
                    case 7:
                        return TYPE.ITEM;
                    default:
                        return TYPE.CARPET;
                }
            }
        }

        #endregion

        public ItemMasterVO itemMaster
        {
            get
            {
                // Resolved on first read and then cached; a null result is looked up again on the
                // next read.
                return _itemMaster ?? (_itemMaster = App.core.itemMasters[item_code]);
            }
        }

        #region saved params

        public int index;
        public int item_code;
        public bool inversed;

        //例：ガーデンオブジェクト「みかん」の設置情報
        //position_x,position_y：原点の座標
        //クライアント（Unity）ではマイナスの数値は扱えないので、0以上の数値にしている

        public Vector3 pos_3d;

        /// <summary>
        /// Each position is stored in pos_3d as a tenth of its integer value and read back
        /// multiplied by 10 and truncated; for example, setting 25 stores 2.5.
        /// </summary>
        public int position_x
        {
            get
            {
                return (int)(pos_3d.x * 10);
            }
            set
            {
                pos_3d.x = value * 0.1f;
            }
        }

        public int position_y
        {
            get
            {
				return (int)(pos_3d.y * 10);
            }
            set
            {
				pos_3d.y = value * 0.1f;
            }
        }

        public int position_z
        {
            get
            {
				return (int)(pos_3d.z * 10);
            }
            set
            {
				pos_3d.z = value * 0.1f;
            }
        }

        #endregion

        int ParameterDigit(int digit)
        {
            // Isolates digit number digit, with 0 as the ones digit, using powers of ten. For
            // 5002111 and digit 3, 5002111 mod 10000 is 2111, which divided by 1000 and truncated
            // gives 2. The operands are floats, which hold integers exactly only up to 16777216.
            return (int)(parameter_code % Mathf.Pow(10, digit + 1) / Mathf.Pow(10, digit));
        }

        public static Vector2 GetIconSize(string imageName)
        {
            // Uses the same digit layout as ParameterDigit (width from digit 3, depth from 2,
            // height from 1) and the same formula as texPixel, but without the 1.13 scale, and
            // needs only an image name.
            var parameterCode = int.Parse(imageName.Split('_')[1]);
            var width = (int)(parameterCode % Mathf.Pow(10, 4) / Mathf.Pow(10, 3));
            var depth = (int)(parameterCode % Mathf.Pow(10, 3) / Mathf.Pow(10, 2));
            var height = (int)(parameterCode % Mathf.Pow(10, 2) / Mathf.Pow(10, 1));

            var pxX = 64
            + 32 * (width - 1) + 32 * (depth - 1);
            var pxY = 32
            + 16 * (width - 1) + 16 * (depth - 1) + 32 * height;

            return new Vector2(pxX, pxY);
        }
    }
}
