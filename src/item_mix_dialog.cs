/// <summary>
/// Mix dialog for inventory items that have a mix target: the same parts list and mix request
/// as the training part dialog, on its own prefabs.
/// </summary>
public class item_mix_dialog : training_part_mix_dialog {
}
