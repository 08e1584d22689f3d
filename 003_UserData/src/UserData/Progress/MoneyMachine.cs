namespace UserData.Progress
{
  using System;
  using UnityEngine;
  using UserData.Settings;
  using Core.Utility;
  using Puzzle;

  /// <summary>
  /// Coin machine that fills over Config.Duration and wears out by one point per collection. At
  /// zero durability it stops filling and paying until Repair.
  /// </summary>
  public class MoneyMachine : Item<MoneyMachineConfig>
  {
    public event Action<MoneyMachine, int> OnMoneyGot;//Вызывается, когда кассу кликнули

    public int DurabilityMax { get; set; }
    public bool Broken { get { return CurDurability == 0; } }//Сломана ли касса

    public int CurDurability { get; set; }

    public int Count { get; set; }//Кол-во монеток в баке

    public DateTime StartAccumulation { get; set; }//Время с которого пошла отсчет времени
    public long WatchStartAccumulation { get; set; } // время с которого пошла отсчет про просмотр видео

    public int TimeToFull
    {
      get
      {
        // Duration.Total is in milliseconds. For example, 600000 ms total with 200 s elapsed gives
        // 400 s left. The value goes negative once the machine is full.
        return (int)((Config.Duration.Total / 1000d) - (DateTime.Now - StartAccumulation).TotalSeconds);//Время через сколько касса будет заполнена
      }
    }

    internal override void InternalInitialize(bool loaded = false)
    {
      base.InternalInitialize(loaded);
      OnItemChangeStatus += OnItemChangeStatusHandler;
      // Loaded machines keep their saved coins and durability.
      if (!loaded)
      {
        Count = Config.Capacity;
        DurabilityMax = Config.Durability;
        CurDurability = DurabilityMax;
      }
    }

    public void Repair()
    {
      CurDurability = DurabilityMax;		// чиним	
      StartAccumulation = DateTime.Now;	// начинаем заново
      Count = 0;							// очищаем монетки
    }

    private void OnItemChangeStatusHandler(Item item, ItemStatus old)
    {
      if (item != this)
      {
        throw new Exception("Logic error.");
      }

      // StartAccumulation at MinValue makes elapsed time huge, so a freshly bought machine shows
      // as full on its first Update.
      if (Status == ItemStatus.Bought)
      {
        StartAccumulation = DateTime.MinValue;
        WatchStartAccumulation = 0;
      }
    }

    public void MoneyGot()
    {
      if (Broken)
        return;
	// Pays the coins accumulated so far, then restarts the fill and spends one durability point.
	ActionUtility.SafeInvoke(OnMoneyGot, this, Count);
	StartAccumulation = DateTime.Now;
       	Count = 0;
       	CurDurability--;		
    }

    public void WatchMoneyGot(long when)
    {
	WatchStartAccumulation = when;
    }

    internal override void Update(float delta)
    {
      base.Update(delta);

      if (!Broken && Status == ItemStatus.Bought)//Если сломана, то на ней расчеты не производим
      {
        Count = Math.Min(Count, Config.Capacity);

        if (Count < Config.Capacity)														//Если в машине осталось свободное место, продолжаем считать дальше
        {
          double deltaMilliSeconds = (DateTime.Now - StartAccumulation).TotalMilliseconds;	//начиная с последнего раза или установки
          double perc = deltaMilliSeconds / Config.Duration.Total;							//сколько уже прошло времени

          // Count is recomputed from elapsed time, not added to. For example, 30% of the duration
          // with Capacity 50 gives 15 coins.
          Count = (int)(Math.Min(perc, 1d) * Config.Capacity);	// количество монет на момент последнего обсчета
        }
      }
    }
  }
}
