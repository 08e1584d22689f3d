/*
 * An item with a table config and no behavior beyond the base Item.
 */
namespace UserData.Progress
{
  using System;
  using UserData.Settings;

  public class Table : Item<TableConfig>
  { }
}
