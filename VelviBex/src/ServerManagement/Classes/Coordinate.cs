using System;

namespace VelviBex.ServerManagement.Classes
{
    /// <summary>
    /// Classe que modela coordenadas geográficas geradas através dos dados da localização (GPS)
    /// </summary>
    [Serializable]
    public class Coordinate
    {
        /// <summary>
        /// Construtor por defeito, não inicia nenhum valor
        /// </summary>
        public Coordinate()
        {
        }

        /// <summary>
        /// Construtor que recebe números em PD (parte decimal)
        /// </summary>
        /// <param name="value">número double representativo das coordenadas em PD (parte decimal)</param>
        public Coordinate(double value)
        {
            // Decimal keeps the fraction exact; 8.6 gives 0.6 * 60 = 36 instead of a binary
            // 35.999... Convert.ToDecimal throws OverflowException for NaN, infinity or values
            // outside the decimal range.
            Decimal dec = Convert.ToDecimal(value);

            // The sign is kept apart and the parts are stored as absolute values. Example: -8.6
            // gives multiplier -1, degree 8, minute 36.
            multiplier = dec < 0 ? -1 : 1;

            dec = Math.Abs(dec);

            // The fields are written directly, so the 180 cap in Degree does not apply here.
            degree = Convert.ToInt32(Decimal.Truncate(dec));
            dec = (dec - degree) * 60;

            // Any fraction of a minute is dropped; 8.61 gives 8° 36', since 0.61 * 60 = 36.6.
            minute = Convert.ToInt32(Decimal.Truncate(dec));

            second = 0;
        }


        /// <summary>
        /// Construtor que recebe três valores (grau, minuto e segundo)
        /// </summary>
        /// <param name="degrees">grau da coordenada</param>
        /// <param name="minutes">minuto da coordenada</param>
        /// <param name="seconds">segundo da coordenada</param>
        public Coordinate(Int32 degrees, Int32 minutes, Int32 seconds)
        {
            // The Degree setter keeps the sign unless given a negative value, and Minute may call it
            // again on overflow, so Multiplier must be assigned after both.
            Degree = Math.Abs(degrees);
            Minute = Math.Abs(minutes);
            Second = Math.Abs(seconds);

            Multiplier = (degrees < 0) ? -1 : 1;

        }

        private Int32 degree;
        /// <summary>
        /// Propriedade que manipula o valor do grau
        /// o valor é guardado em absoluto e limitado a 180
        /// </summary>
        public Int32 Degree
        {
            get
            {
                return degree;
            }
            set
            {
                // Example: -200 is stored as 180. The stored degree is never negative.
                degree = Math.Abs(value) > 180 ? 180 : Math.Abs(value);
                multiplier = (value < 0) ? -1 : multiplier;
            }
        }

        private Int32 minute;
        /// <summary>
        /// Propriedade que manipula o valor do minuto
        /// todas vez que minuto é excedido por um valor maior que 60 o grau é incrementado e os minutos começam do inicio novamente
        /// </summary>
        public Int32 Minute
        {
            get
            {
                return minute;
            }
            set
            {
                // Negative minutes are stored as given; only the three-value constructor takes
                // their absolute value.
                minute = value;

                // Example: 130 gives minute 10 and two added degrees. Exactly 60 is kept as 60.
                while (minute > 60)
                {
                    minute -= 60;
                    Degree += 1;
                }

            }
        }

        private Int32 second;
        /// <summary>
        /// Propriedade que manipula o valor do segundo
        /// o valor atribuído é descartado e o segundo fica sempre a zero
        /// </summary>
        public Int32 Second
        {
            get
            {
                return second;
            }
            set
            {
                second = 0;
            }
        }

        private Int32 multiplier = 1;
        /// <summary>
        /// Propriedade Multiplicador, determina o multiplicador da coordenada, pode ser 1 ou -1, em seguida será multiplicada pela coordenada determinando se ela está no + ou -
        /// </summary>
        public Int32 Multiplier
        {
            get
            {
                return multiplier;
            }
            set
            {
                // Any value that is not negative, zero included, gives 1.
                multiplier = value < 0 ? -1 : 1;
            }
        }

        /// <summary>
        /// Método que converte o valor da coordenada em double (para fins de calculo)
        /// </summary>
        /// <returns>Retorna o valor da coordenada em double</returns>
        public double ToDouble()
        {
            // Example: 8° 36' gives 8 + 36 / 60.0 = 8.6; with multiplier -1 the result is -8.6.
            double d = this.Degree + (this.Minute / 60.0) + (this.Second / 3600.0);
            return (d * this.Multiplier);
        }

        /// <summary>
        /// Método que converte a coordenada completa para o texto segundo o padrão
        /// </summary>
        /// <returns>Retorna um texto representatempo da coordenada</returns>
        public override string ToString()
        {
            // The sign is not included in the text, so -8.6 and 8.6 print the same.
            return Degree + "º " + Minute + "' " + Second + "'' ";
        }

        /// <summary>
        /// Compara uma coordenada passada como parametro com a própria coordenada
        /// </summary>
        /// <param name="coordinate">coordenada a ser comparada</param>
        /// <returns>Retorna true caso as coordenadas sejam iguais o false caso contrário</returns>
        public bool Compare(Coordinate coordinate)
        {
            // Exact double equality. A null argument throws NullReferenceException.
            return ToDouble() == coordinate.ToDouble();
        }

        /// <summary>
        /// Compara uma coordenada através de dados inseridos como parametros
        /// </summary>
        /// <param name="degrees">valor do grau da coordenada</param>
        /// <param name="minutes">valor do minuto da coordenada</param>
        /// <param name="seconds">valor do segundo da coordenada</param>
        /// <returns>Retorna true caso as coordenadas sejam iguais o false caso contrário</returns>
        public bool Compare(int degrees, int minutes, int seconds)
        {
            // Goes through the three-value constructor, so only the sign of degrees counts and
            // minutes over 60 fold into degrees: (1, 90, 0) compares as 2° 30'.
            return Compare(new Coordinate(degrees, minutes, seconds));
        }
    }
}
