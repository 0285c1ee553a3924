/*
 * Tracks the current region's shapes by Guid, and calls Destroy on a shape whenever it is removed,
 * replaced or cleared.
 */
using System;
using System.Collections.Generic;

namespace CalriVex
{
    //当前区域里的其他玩家
    public class RgnManager : Singleton<RgnManager>
    {
        private Dictionary<Guid, Shape> dicShape = new Dictionary<Guid, Shape>();

        public void AddShape(Shape shape)
        {
            // Deleting first destroys any shape already under this ID, so adding the same ID again
            // replaces it instead of Add throwing on a duplicate key.
            DelShape(shape.ID);
            dicShape.Add(shape.ID, shape);
        }

        public void DelShape(Guid guid)
        {
            Shape shape;
            if (dicShape.TryGetValue(guid, out shape))
            {
                shape.Destroy();
                dicShape.Remove(guid);
            }
        }

        public Shape FindShape(Guid guid)
        {
            Shape shape;
            dicShape.TryGetValue(guid, out shape);
            return shape;
        }

        //离开区域时清掉
        public void Clear()
        {
            foreach (Shape shape in dicShape.Values)
            {
                shape.Destroy();
            }
            dicShape.Clear();
        }
    }
}
