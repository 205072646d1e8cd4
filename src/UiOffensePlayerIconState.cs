/// <summary>
/// Ten icon states numbered 0 to 9, with the five Bench_ states first and the five Formation_
/// states after them.
/// </summary>
public enum UiOffensePlayerIconState
{
    Bench_Activated,
    Bench_ActivatedSelected,
    Bench_Deactivated,
    Bench_DeactivatedSelected,
    Bench_DeactivatedUnselected,
    Formation_Full,
    Formation_FullSelected,
    Formation_Empty,
    Formation_EmptyUnfillable,
    Formation_EmptyFillable
}
