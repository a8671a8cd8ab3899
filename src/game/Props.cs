/*
 * Holds a unit type's stats as mutable fields that unit classes read through _props: size, hit
 * points, damage, movement, ranges, sight, frame timings, spawn and cost data, and the uid of a
 * unit it deploys. The default constructor leaves every field at its default except _grade and
 * _level, which start at 1. The full constructor and _Copy assign the fields one by one.
 */
namespace game
{
    public class Props
    {
        public UID _uid;
        public UNIT_TYPE _type;
        public ATTACK_TYPE _attackType;
        public int _width;
        public int _height;
        public int _hp;
        public int _damage;
        public int _speed;
        public int _rotateSpeed;
        public int _minRange;
        public int _maxRange;
        public int _sight;
        public int _fireCoolFrame;
        public int _radius;
        public int _unitCount;
        public int _lifeFrame;
        public int _coin;
        public SPAWN_RECT_TYPE _spawnRectType;
        public SPAWN_CIRCLE_TYPE _spawnCircleType;
        public int _placeFrame;
        public int _createCoolFrame;
        public int _weight;
        public int _price;
        public int _unitPopulation;
        public int _buildingPopulation;

        /// <summary>
        /// Neither the full constructor nor _Copy sets _grade or _level, so every Props, copies
        /// included, starts both at 1.
        /// </summary>
        public int _grade = 1;
        public int _level = 1;
        /// <summary>
        /// Uid of the unit this one creates: cannon shells and the unit queued at a flame tip use
        /// it.
        /// </summary>
        public UID _deploy;
        public NATION _nation;

        public Props()
        {
        }

        public Props(UID uid, UNIT_TYPE type, ATTACK_TYPE attackType, int width, int height, int hp, int damage, int speed, int rotateSpeed, int minRange,
            int maxRange, int sight, int fireCoolFrame, int radius, int unitCount, int lifeFrame, int coin, SPAWN_RECT_TYPE spawnRectType,
            SPAWN_CIRCLE_TYPE spawnCircleType, int placeFrame, int createCoolFrame, 
            int weight, int price, int unitPopulation, int buildingPopulation,
            UID deploy, NATION nation)
        {
            _uid = uid;
            _type = type;
            _attackType = attackType;
            _width = width;
            _height = height;
            _hp = hp;
            _damage = damage;
            _speed = speed;
            _rotateSpeed = rotateSpeed;
            _minRange = minRange;
            _maxRange = maxRange;
            _sight = sight;
            _fireCoolFrame = fireCoolFrame;
            _radius = radius;
            _unitCount = unitCount;
            _lifeFrame = lifeFrame;
            _coin = coin;
            _spawnRectType = spawnRectType;
            _spawnCircleType = spawnCircleType;
            _placeFrame = placeFrame;
            _createCoolFrame = createCoolFrame;
            _weight = weight;
            _price = price;
            _unitPopulation = unitPopulation;
            _buildingPopulation = buildingPopulation;

            _deploy = deploy;
            _nation = nation;
        }

        public Props(Props rhs)
        {
            _Copy(rhs);
        }

        /// <summary>
        /// The name is the enum name of _uid.
        /// </summary>
        public string Name { get { return _uid.ToString(); } }
        /// <summary>
        /// Overwrites every field except _grade and _level. A new field must be added here and to
        /// the full constructor, or copies will lose it.
        /// </summary>
        public void _Copy(Props rhs)
        {
            _uid = rhs._uid;
            _type = rhs._type;
            _attackType = rhs._attackType;
            _width = rhs._width;
            _height = rhs._height;
            _hp = rhs._hp;
            _damage = rhs._damage;
            _speed = rhs._speed;
            _rotateSpeed = rhs._rotateSpeed;
            _minRange = rhs._minRange;
            _maxRange = rhs._maxRange;
            _sight = rhs._sight;
            _fireCoolFrame = rhs._fireCoolFrame;
            _radius = rhs._radius;
            _unitCount = rhs._unitCount;
            _lifeFrame = rhs._lifeFrame;
            _coin = rhs._coin;
            _spawnRectType = rhs._spawnRectType;
            _spawnCircleType = rhs._spawnCircleType;
            _placeFrame = rhs._placeFrame;
            _createCoolFrame = rhs._createCoolFrame;
            _weight = rhs._weight;
            _price = rhs._price;
            _unitPopulation = rhs._unitPopulation;
            _buildingPopulation = rhs._buildingPopulation;
            _deploy = rhs._deploy;
            _nation = rhs._nation;
        }
    }
}
