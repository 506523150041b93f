using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// A layout (paper space) of a CAD drawing.
    /// </summary>
    public class CadLayout
    {
        private int _index;
        private string _name;
        private double _width;
        private double _height;
        private CadUnit _unit;

        internal CadLayout(int index, string name, double width, double height, CadUnit unit)
        {
            _index = index;
            _name = name;
            _width = width;
            _height = height;
            _unit = unit;
        }

        public int Index { get { return _index; } }
        public string Name { get { return _name; } }
        public double Width { get { return _width; } }
        public double Height { get { return _height; } }
        public CadUnit Unit { get { return _unit; } }
    }

    /// <summary>
    /// A layer of a CAD drawing and its state.
    /// </summary>
    public class CadLayer
    {
        private int _index;
        private string _layerName;
        private string _layerDescription;
        private bool _frozen;
        private bool _locked;
        private bool _plottable;
        private bool _layerOn;
        private bool _inUse;

        internal CadLayer(int index, string layerName, string layerDescription, bool frozen, bool locked,
            bool plottable, bool layerOn, bool inUse)
        {
            _index = index;
            _layerName = layerName;
            _layerDescription = layerDescription;
            _frozen = frozen;
            _locked = locked;
            _plottable = plottable;
            _layerOn = layerOn;
            _inUse = inUse;
        }

        public int Index { get { return _index; } }
        public string LayerName { get { return _layerName; } }
        public string LayerDescription { get { return _layerDescription; } }
        public bool Frozen { get { return _frozen; } }
        public bool Locked { get { return _locked; } }
        public bool Plottable { get { return _plottable; } }
        public bool LayerOn { get { return _layerOn; } }
        public bool InUse { get { return _inUse; } }
    }
}
