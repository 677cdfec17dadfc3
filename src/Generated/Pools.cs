// Entitas code generator output: the static pools, created on first use and never replaced.
using Entitas;

public static class Pools
{
    static Pool _core;
    static Pool _ui;

    public static Pool core { get { return _core ?? (_core = new Pool(CoreComponentIds.TotalComponents)); } }
    public static Pool ui { get { return _ui ?? (_ui = new Pool(UiComponentIds.TotalComponents)); } }
}
