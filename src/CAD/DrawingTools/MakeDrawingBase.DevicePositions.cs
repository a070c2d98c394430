/*
 * Works out where drawing devices go when a view or the plan grid changes. The two view methods
 * turn a device's offset from an elevation view's base point into a three-slot array: slot 0 is
 * the X shift, slot 1 the Y shift and slot 2 the height. GetDeviceNewPositionForElevationMoved
 * reads that array to place the device on the plan and return its height above the floor.
 * MoveDevicesForGridChanged shifts plan devices and their linked hole, dimension and marker blocks
 * by how far their nearest grid line moved, and uses the caller's handle set so each linked block
 * moves once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using ZenleVio.Model;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
        #region

        /// <summary>
        /// 获取构件在轴线绘制前图上位置 
        /// </summary>
        public static Point3d GetDeviceNewPositionForElevationMoved(Point3d DevicePoint, Point3d PlanBasePoint, double[] MidResult, double FloorHeight, out double Height)
        {
            double x, y, z;
            x = DevicePoint.X;
            y = DevicePoint.Y;
            z = DevicePoint.Z;

            // A shift of exactly zero counts as no shift, so the device keeps its own coordinate.
            // For example, [500, 0, 300] with plan base (0,0) sets X to 500 and keeps the device's
            // Y.
            bool isMoveX = MidResult[0] != 0;

            if (isMoveX)
            {
                x = PlanBasePoint.X + MidResult[0];
            }
            bool isMoveY = MidResult[1] != 0;
            if (isMoveY)
            {
                y = PlanBasePoint.Y + MidResult[1];
            }
            // Z is never changed; the height is returned apart, e.g. 300 - 100 = 200 for a floor
            // height of 100.
            Height = MidResult[2] - FloorHeight;
            return new Point3d(x, y, z);
        }

        /// <summary>
        /// 正视图设备基点相对于平面图整图基点移动的距离：dist（width,height）
        /// 同时也是该构件在高程绘制前图上时，定位基点上对应的移动前的position
        /// </summary>
        /// <param name="DevicePosition">设备基点的position</param>
        /// <param name="ElevationBasePoint">高程图基点的position</param>
        public static double[] DeviceInFrontViewMovedResult(Point3d DevicePosition, Point3d ElevationBasePoint)
        {
            // Slot 1 stays 0, so GetDeviceNewPositionForElevationMoved keeps the device's plan Y
            // for front views.
            double[] dist = new double[3];
            dist[0] = DevicePosition.X - ElevationBasePoint.X;
            dist[2] = DevicePosition.Y - ElevationBasePoint.Y;//z的移动距离（绘图区图层左侧底边离为0）
            return dist;
        }

        /// <summary>
        /// 左视图设备基点相对于平面图整图基点移动的距离：dist（width,height）
        /// 同时也是该构件在高程绘制前图上时，定位基点上对应的移动前的viewDistance
        /// </summary>
        /// <param name="DevicePosition">设备基点的position</param>
        /// <param name="ElevationBasePoint">高程图基点的position</param>
        public static double[] DeviceInLeftViewMovedResult(Point3d DevicePosition, Point3d ElevationBasePoint)
        {
            // Slot 0 stays 0, so the plan X is kept and only Y and the height come from this view.
            double[] dist = new double[3];
            //左视图x的反向移动距离（绘图区图层右侧底边为0）
            dist[1] = ElevationBasePoint.X - DevicePosition.X;
            dist[2] = DevicePosition.Y - ElevationBasePoint.Y;
            return dist;
        }

        /// <summary>
        /// 根据轴网变化移动构件
        /// </summary>
        public static void MoveDevicesForGridChanged(Transaction trans, List<BlockReference> Devices, List<emAnchor> Anchors, Point3d PlanBasePoint, List<int> oldWidths, List<int> oldDepths, List<int> newWidths, List<int> newDepths, ref HashSet<long> hs)
        {
            // With no devices there is nothing to move and the set is left unchanged.
            if (Devices == null || Devices.Count == 0) return;
            if (Anchors == null)
            {
                // Missing anchors default to Mc for every device. A list that is given must have
                // at least Devices.Count entries.
                Anchors = Enumerable.Repeat(emAnchor.Mc, Devices.Count).ToList();
            }
            #region 计算新旧轴网X、Y组成的点阵
            // Grid lines are running sums from the base point, e.g. widths [3000, 3000] give [0,
            // 3000, 6000] when the base X is 0.
            List<double> oldXs = new List<double>() { PlanBasePoint.X }; foreach (var w in oldWidths) { oldXs.Add(oldXs.Last() + w); }//旧X轴点阵
            List<double> newXs = new List<double>() { PlanBasePoint.X }; foreach (var w in newWidths) { newXs.Add(newXs.Last() + w); }//新X轴点阵
            List<double> oldYs = new List<double>() { PlanBasePoint.Y }; foreach (var w in oldDepths) { oldYs.Add(oldYs.Last() + w); }//旧Y轴点阵
            List<double> newYs = new List<double>() { PlanBasePoint.Y }; foreach (var w in newDepths) { newYs.Add(newYs.Last() + w); }//新Y轴点阵
            #endregion

            #region 计算设备位置对应轴网
            for (int i = 0; i < Devices.Count; i++)
            {
                double distX = 0, distY = 0;
                //计算X轴偏移
                double currX = Devices[i].Position.X;
                // Only lines present in both the old and new grids are searched, stepping down
                // from the last one to the first line at or left of the device.
                int indexOfX = Math.Min(oldXs.Count, newXs.Count) - 1;
                while (currX < oldXs[indexOfX]) { indexOfX = indexOfX - 1; if (indexOfX == -1) break; }
                // A device left of the first grid line follows that line, the base line, which
                // does not move; its Y shift is still worked out.
                //X轴偏移距离计算
                bool isRight = indexOfX != -1;//设备基点矩阵左侧
                // Left and Mid anchors follow the next line to the right instead of the line
                // found.
                if (Anchors[i] == emAnchor.Left || Anchors[i] == emAnchor.Mid) { isRight = false; }
                // Past the last common line there is no next line, so the line found is used.
                if (indexOfX + 1 > oldXs.Count - 1 || indexOfX + 1 > newXs.Count - 1) { isRight = true; }
                if (isRight) { distX = newXs[indexOfX] - oldXs[indexOfX]; }
                else { distX = newXs[indexOfX + 1] - oldXs[indexOfX + 1]; }

                //计算Y轴偏移
                double currY = Devices[i].Position.Y;
                // The same search runs on the Y lines; the index variable is reused.
                indexOfX = Math.Min(oldYs.Count, newYs.Count) - 1;
                while (currY < oldYs[indexOfX]) { indexOfX = indexOfX - 1; if (indexOfX == -1) break; }
                // A device below the first grid line follows that line, the base line, which does
                // not move; its X shift still applies.
                //Y轴偏移距离计算
                bool isUp = indexOfX != -1;//设备基点矩阵下方
                // Left and Up anchors follow the line above instead of the line found.
                if (Anchors[i] == emAnchor.Left || Anchors[i] == emAnchor.Up) { isUp = false; }
                if (indexOfX + 1 > oldYs.Count - 1 || indexOfX + 1 > newYs.Count - 1) { isUp = true; }
                if (isUp) { distY = newYs[indexOfX] - oldYs[indexOfX]; }
                else { distY = newYs[indexOfX + 1] - oldYs[indexOfX + 1]; }

                #region 平面图
                // The device may be open for read in the transaction, so it is upgraded before
                // writing.
                if (!Devices[i].IsWriteEnabled) Devices[i].UpgradeOpen();
                Devices[i].Position = Devices[i].Position + new Vector3d(distX, distY, 0);
                // Hole blocks linked to the device move with it in both axes, and their tags are
                // rebuilt at the new place.
                var devicebrs = FindDeviceByRefHandle(trans, Devices[i].ObjectId, emEntityStyle.SEHole);
                if (devicebrs != null && devicebrs.Count > 0)
                {
                    foreach (var d in devicebrs)
                    {
                        // The shared handle set stops a block linked to several devices, or seen
                        // in an earlier call, from being moved twice.
                        if (hs.Contains(d.Handle.Value)) continue;
                        if (!d.IsWriteEnabled) d.UpgradeOpen();
                        d.Position = d.Position + new Vector3d(distX, distY, 0);
                        //移动并删除之前孔洞标注again
                        RemoveAndRebuildHoleTag(trans, d);
                        hs.Add(d.Handle.Value);
                    }
                }
                devicebrs = FindDeviceByRefHandle(trans, Devices[i].ObjectId, emEntityStyle.CrossAxisDim);
                if (devicebrs != null && devicebrs.Count > 0)
                {
                    foreach (var d in devicebrs)
                    {
                        if (hs.Contains(d.Handle.Value)) continue;
                        if (!d.IsWriteEnabled) d.UpgradeOpen();
                        // Dimension blocks take only the device's X shift.
                        d.Position = d.Position + new Vector3d(distX, 0, 0);
                        hs.Add(d.Handle.Value);
                    }
                }
                devicebrs = FindDeviceByRefHandle(trans, Devices[i].ObjectId, emEntityStyle.CrossAxisMarker);
                if (devicebrs != null && devicebrs.Count > 0)
                {
                    foreach (var d in devicebrs)
                    {
                        if (hs.Contains(d.Handle.Value)) continue;
                        if (!d.IsWriteEnabled) d.UpgradeOpen();
                        // Marker blocks move along X by the negative of the device's Y shift;
                        // their Y is not changed.
                        d.Position = d.Position + new Vector3d(-distY, 0, 0);
                        hs.Add(d.Handle.Value);
                    }
                }
                #endregion
            }
            #endregion
        }

        #endregion
    }
}
